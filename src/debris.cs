/*
 * Spawns a short-lived fragment with a random sprite, angle, velocity and spin that arcs under
 * gravity, spins and fades out, then flags itself for destruction; it slows down while the stage's
 * time is frozen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic;

public class Debris : StageObject {
    private static List<SpriteResource> sprites = new List<SpriteResource>() {
        new SpriteResource("Debris/hahen"),
        new SpriteResource("Debris/hahen2"),
        new SpriteResource("Debris/hahen3")
    };
    
    private float vx;
    private float vy;
    private float gravity;
    private float alpha;
    private float rotation;
    private float timeScale;
    
    public Debris(Stage stage, float x, float y) : base(stage, x, y) {
        Image.Set(this, sprites[UnityEngine.Random.Range(0, sprites.Count)]);
        Position.SetDepth(this, -6);
        Image.SetAngle(this, UnityEngine.Random.Range(0f, 360f));
        vx = UnityEngine.Random.Range(-10f, 10f);
        vy = UnityEngine.Random.Range(5f, 10f);
        gravity = -2f;
        // Alpha starts at 2 so the piece stays opaque for 10 frames (2 − 10 × 0.1 = 1) before
        // visibly fading, and reaches 0 after 20 frames.
        alpha = 2f;
        rotation = UnityEngine.Random.Range(-5f, 5f);
        timeScale = 1f;
    }
    
    public override void Update() {
        Position.Move(this, vx * timeScale, vy * timeScale);
        vy += gravity * timeScale;
        imageAngle += rotation * timeScale;
        Image.SetAngle(this, imageAngle);
        alpha -= 0.1f * timeScale;
        if (alpha < 1) {
            Image.SetAlpha(this, alpha);
            if (alpha <= 0f) {
                alpha = 0f;
                destroy = true;
            }
        }
        // While frozen, timeScale eases 10% per frame toward 0.1 (1, 0.91, 0.829…) rather than
        // stopping dead, and snaps back to 1 once unfrozen.
        if (stage.timeFrozen) {
            timeScale = Mathf.Lerp(timeScale, 0.1f, 0.1f);
        } else {
            timeScale = 1f;
        }
    }
}
