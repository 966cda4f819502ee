/// <summary>
/// Empty class with only a parameterless constructor, holding no state or behaviour.
/// </summary>
public class MyNativeBindings
{

    public MyNativeBindings ()
    {
    }

}
