/*
 * Gives an instance its owning stage and a destroy flag that starts false.
 */
using Logic;

public class StageObject : Instance {
    public bool destroy;
    protected Stage stage;
    
    public StageObject(Stage stage, float x, float y) : base(x, y) {
        this.stage = stage;
        destroy = false;
    }
}
