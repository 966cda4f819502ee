/*
 * Animates a sprite that first rises 250 units from its spawn point through a fixed-update
 * coroutine, then, unless the stage is frozen, starts flying with a jet animation attached. In
 * flight it advances along a heading whose speed eases toward 64 and whose turn rate eases toward
 * a target that flips sign after 40 and then 45 frames, repeating, so the path weaves. It moves
 * its grid cell up one row each time it passes a row's Y, and flags itself for destruction when no
 * cell remains. Destroy releases the jet and stops both pending coroutines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Logic;

public class FlyingHaniwa : StageObject {
    private SpineInstance spine;
    private float x;
    private float y;
    private float vx;
    private float vy;
    private float spd;
    private float dir;
    private float dirAdd;
    private float dirAddEased;
    private int step;
    private int[] steps;
    private GridCell cell;
    private Coroutine tweenMove;
    private Coroutine tweenWaitForJetAnimation;
    private bool fly;
    
    public FlyingHaniwa(Stage stage, float x, float y, SpriteResource sprite, GridCell cell) : base(stage, x, y) {
        this.x = x;
        this.y = y;
        this.cell = cell;
        fly = false;
        Image.Set(this, sprite);
        Position.SetDepth(this, -2);
        spine = null;
        tweenMove = stage.GetMain().StartCoroutine(Berp(x, y, x, y + 250f, 6f));
        tweenWaitForJetAnimation = null;
        vx = 0f;
        vy = 0f;
        spd = 12f;
        dir = 90f;
        // Near the centre the turn direction is picked at random; elsewhere it follows the sign of
        // x.
        if (Mathf.Abs(x) < 10f) {
            dirAdd = UnityEngine.Random.Range(6.5f, 7.5f) * Utils.PickOne(1f, -1f);
        } else {
            dirAdd = UnityEngine.Random.Range(6.5f, 7.5f) * Mathf.Sign(x);
        }
        dirAddEased = 0f;
        step = 0;
        steps = new int[] {40, 45};
    }
    
    public override void Update() {
        if (fly) {
            vx = Position.LengthDirX(spd, dir);
            vy = Position.LengthDirY(spd, dir);
            Position.Move(this, vx, vy);
            Image.SetAngle(this, dir - 90);
            spine.Move(vx, vy);
            spine.Rotate(dir - 90);
            spd = Mathf.Lerp(spd, 64f, 0.01f);
            // dirAddEased eases toward dirAdd, so each sign flip bends the path smoothly instead of
            // kinking it.
            dirAddEased = Mathf.Lerp(dirAddEased, dirAdd, 0.1f);
            dir += dirAddEased;
            // The counts are decremented in place, so 40 lasts 41 updates before dropping below
            // zero; that is why the array is rebuilt when the cycle wraps.
            steps[step]--;
            if (steps[step] < 0) {
                step++;
                dirAdd *= -1;
                if (step >= steps.Length) {
                    step = 0;
                    steps = new int[] {40, 45};
                }
            }
            if (Y > stage.GetY(cell.row)) {
                cell = stage.GetCell(cell.col, cell.row - 1);
                if (cell == null) {
                    destroy = true;
                }
            }
        }
    }
    
    public void StartFlying() {
        // StartFlying is public and is also called at the end of Berp, so this guard stops a
        // second jet from being created.
        if (fly) {
            return;
        }
        fly = true;
        spine = new SpineInstance(X, Y, 0, 0, "jet", "jet");
        spine.SetDepth(depth + 1, false);
        // Pan follows the column: column 0 gives −1, column 2 is centred and column 4 gives +1.
        stage.GetGame().audioPlayer.PlayPanned(AudioPlayer.SE.Jet, (cell.col - 2) * 0.5f);
        tweenWaitForJetAnimation = Utils.WaitUntilAction(0.35f, () => {
            spine.Play("jet2", true);
        });
    }
    
    private IEnumerator Berp(float x0, float y0, float x, float y, float speed) {
        var posX = x0;
        var posY = y0;
        // The step per fixed tick is scaled so travel speed is independent of distance; zero
        // distance gives an infinite step, so one pass lands on the target.
        var tStep = speed * 100 / Position.Distance(posX, posY, x, y) * Time.fixedDeltaTime;
        // With a 0.02 s fixed step, the 250-unit rise at speed 6 gives tStep = 600 / 250 × 0.02 =
        // 0.048, which is about 21 ticks.
        var t = 0f;
        if (tStep > 0) {
            while (t <= 1) {
                t += tStep;
                posX = Utils.Berp(x0, x, t);
                posY = Utils.Berp(y0, y, t);
                Position.Set(this, posX, posY);
                yield return new WaitForFixedUpdate();
            }
        }
        Position.Set(this, posX, posY);
        tweenMove = Utils.StopCoroutines(tweenMove);
        
        // If time is frozen, the haniwa hovers at the top of its rise until StartFlying is called.
        if (stage.timeFrozen == false) {
            StartFlying();
        }
    }
    
    public void Pause(bool paused) {
        if (spine != null) {
            spine.Pause(paused);
        }
    }
    
    public override void Destroy() {
        base.Destroy();
        if (spine != null) {
            spine.Destroy();
        }
        if (tweenMove != null) {
            tweenMove = Utils.StopCoroutines(tweenMove);
        }
        if (tweenWaitForJetAnimation != null) {
            tweenWaitForJetAnimation = Utils.StopCoroutines(tweenWaitForJetAnimation);
        }
    }
}
