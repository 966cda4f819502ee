/*
 * Builds a nine-slice panel from separate sprite instances: a stretched centre, four stretched
 * sides, four corners and a clip at the top, with (x1, y1) as the top-left and (x2, y2) as the
 * bottom-right. Every piece goes into one list, so Move shifts them and Destroy removes them
 * together. Update and Hide are empty virtual hooks.
 */
using System.Collections.Generic;
using Logic;

public class Popup {
    public bool destroy;
    private Game game;
    private List<Instance> instances;

    /// <summary>
    /// Width and height must exceed 48, or the stretch scales below go negative.
    /// </summary>
    public Popup(Game game, float x1, float y1, float x2, float y2, float depth) {
        this.game = game;
        destroy = false;
        instances = new List<Instance>();
        
        //Normal
        Instance normal;
        
        //Center
        normal = new Instance((x2 + x1) / 2f, (y2 + y1) / 2f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_CENTER));
        // The stretch is the span minus 48, divided by 3: a popup 300 wide and 200 tall gives
        // scales of 84 and 50.67.
        Image.SetScale(normal, (x2 - x1 - 48f) / 3, (y1 - y2 - 48f) / 3);
        // Depth offsets layer the pieces as centre +2, sides +1, corners +0 and clip −0.5, keeping
        // the corners between the clip and the sides.
        Position.SetDepth(normal, depth + 2);
        instances.Add(normal);
        
        //TopSide
        normal = new Instance((x2 + x1) / 2f, y1 - 17.5f + 0.5f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_SIDE_TOP));
        Image.SetScale(normal, (x2 - x1 - 48f) / 3, 1);
        Position.SetDepth(normal, depth + 1);
        instances.Add(normal);
        
        //BottomSide
        normal = new Instance((x2 + x1) / 2f, y2 + 27f - 0.5f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_SIDE_BOTTOM));
        Image.SetScale(normal, (x2 - x1 - 48f) / 3, 1);
        Position.SetDepth(normal, depth + 1);
        instances.Add(normal);
        
        //LeftSide
        normal = new Instance(x1 + 17.5f, (y2 + y1) / 2f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_SIDE_MIDDLE));
        Image.SetScale(normal, 1, (y1 - y2 - 48f) / 3);
        Position.SetDepth(normal, depth + 1);
        instances.Add(normal);
        
        //RightSide
        normal = new Instance(x2 - 17.5f, (y2 + y1) / 2f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_SIDE_MIDDLE));
        // A negative x scale mirrors the left-side sprite for the right edge, as it does for the
        // right-hand corners.
        Image.SetScale(normal, -1, (y1 - y2 - 48f) / 3);
        Position.SetDepth(normal, depth + 1);
        instances.Add(normal);
        
        //TopLeft
        normal = new Instance(x1 + 17.5f, y1 - 17.5f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_CORNER_TOP));
        Position.SetDepth(normal, depth);
        instances.Add(normal);
        
        //TopRight
        normal = new Instance(x2 - 17.5f, y1 - 17.5f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_CORNER_TOP));
        Image.SetScale(normal, -1, 1);
        Position.SetDepth(normal, depth);
        instances.Add(normal);
        
        //BottomLeft
        normal = new Instance(x1 + 17.5f, y2 + 27f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_CORNER_BOTTOM));
        Position.SetDepth(normal, depth);
        instances.Add(normal);
        
        //BottomRight
        normal = new Instance(x2 - 17.5f, y2 + 27f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_CORNER_BOTTOM));
        Image.SetScale(normal, -1, 1);
        Position.SetDepth(normal, depth);
        instances.Add(normal);
        
        //Clip
        normal = new Instance((x2 + x1) / 2f, y1 - 39f);
        Image.Set(normal, game.resourceLoader.GetSprite(ResourceLoader.POPUP_CLIP));
        Position.SetDepth(normal, depth - 0.5f);
        instances.Add(normal);
    }

    public void Move(float x, float y) {
        foreach (Instance instance in instances) {
            Position.Move(instance, x, y);
        }
    }
    
    public virtual void Update() { }
    
    public virtual void Hide() { }
    
    public virtual void Destroy() {
        foreach (Instance instance in instances) {
            instance.Destroy();
        }
        // Clearing after destroying leaves a later Move or Destroy with nothing to act on.
        instances.Clear();
    }
}
