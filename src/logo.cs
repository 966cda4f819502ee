/*
 * Shows the logo for the current language centred on the camera, fading by 0.02 and growing by
 * 0.01 each frame, so after 50 frames it is gone at about 1.5× scale and flags itself for
 * destruction.
 */
using UnityEngine;
using Logic;

public class Logo : StageObject {
    private float alpha;
    private float scale;
    
    public Logo(Game game, Stage stage, float x, float y) : base(stage, x, y) {
        Image.Set(this, game.resourceLoader.GetSprite(ResourceLoader.LOGO[(int)game.language]));
        Position.SetDepth(this, -20);
        alpha = 1f;
        scale = 1f;
    }

    public override void Update() {
        Position.Set(this, Cam.X, Cam.Y);
        Image.SetAlpha(this, alpha);
        Image.SetScale(this, scale);
        alpha -= 0.02f;
        scale += 0.01f;
        if (alpha <= 0f) {
            alpha = 0f;
            destroy = true;
        }
    }
}
