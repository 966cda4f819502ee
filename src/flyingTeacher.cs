/*
 * Drives a teacher animation that descends toward the player's Y and, row by row, frees, explodes
 * and destroys any Block in the cell it passes. On reaching the row just below the player, it
 * attaches a jet and plays its sound. It switches the jet to a looping clip after 0.35 s, and
 * after 1 s it creates a black overlay plus a new background above the camera. From then on, each
 * frame fades the overlay in while scrolling the camera, overlay and UI upward, with the
 * backgrounds moving more slowly, until the stage is marked ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class FlyingTeacher : StageObject {
    private Game game;
    private Player player;
    private SpineInstance teacher;
    private GridCell cell;
    private Coroutine tweenMoveDown;
    private Coroutine tweenWaitForFade;
    private Coroutine tweenWaitForJetAnimation;
    private Instance black;
    private float blackAlpha;
    private SpineInstance jet;
    
    public FlyingTeacher(Game game, Stage stage, float x, float y, Player player, GridCell cell) : base(stage, x, y) {
        this.game = game;
        this.player = player;
        this.cell = cell;
        teacher = new SpineInstance(x, y, 0, -204f, "teacher", "taiki", true);
        // Faces toward the player's column; in the same column, Mathf.Sign(0) returns 1.
        teacher.SetScale(Mathf.Sign(cell.col - player.GetCell().col), 1);
        teacher.SetDepth(-5, false);
        tweenWaitForFade = null;
        tweenWaitForJetAnimation = null;
        tweenMoveDown = stage.GetMain().StartCoroutine(MoveDown(x, y, x, player.GetY(), 100f));
        black = null;
        blackAlpha = 0f;
        jet = null;
    }
    
    public override void Update() {
        // A row is handled once Y comes within 320 units above that row's Y, and the cell then
        // advances to the next higher row number.
        if (Y - 320 < stage.GetY(cell.row)) {
            if (cell.gridObject != null && cell.gridObject is Block) {
                Block block = (Block)cell.gridObject;
                block.FreeHaniwa();
                block.Explode(0, 1);
                block.Destroy();
            }
            cell = stage.GetCell(cell.col, cell.row + 1);
            // These null checks make the jet and fade setup run only once, since tweenWaitForFade
            // stays set afterwards.
            if (black == null && tweenWaitForFade == null && cell.row == player.GetCell().row + 1) {
                jet = new SpineInstance(0, 0, 0, -144f, "jet", "jet");
                jet.SetDepth(-4, false);
                game.audioPlayer.Play(AudioPlayer.SE.Jet);
                
                tweenWaitForJetAnimation = Utils.WaitUntilAction(0.35f, () => {
                    jet.Play("jet2", true);
                });
                
                tweenWaitForFade = Utils.WaitUntilAction(1f, () => {
                    black = new Instance(0, Cam.Y);
                    Image.Set(black, "black");
                    Image.SetScale(black, 12f);
                    Position.SetDepth(black, -30);
                    Image.SetAlpha(black, 0);
                    
                    // The new background is added to stage.backgrounds so that the scroll below
                    // moves it along with the others.
                    Instance bg = new Instance(0, Cam.Y + 1334f);
                    Position.SetDepth(bg, 100f);
                    Image.Set(bg, game.resourceLoader.GetSprite(ResourceLoader.STAGE_BACKGROUND[game.CurrentArea, stage.bgNum]));
                    Image.SetScale(bg, 2);
                    stage.backgrounds.Add(bg);
                });
            }
        }
        teacher.SetPosition(X, Y);
        if (jet != null) {
            jet.SetPosition(X, Y);
        }
        if (black != null) {
            // At 0.025 per frame, alpha passes 0.99 after 40 frames, by which time the camera has
            // risen 160 units and the backgrounds 24.
            blackAlpha += 0.025f;
            Image.SetAlpha(black, blackAlpha);
            
            float spd = 4;
            Cam.SetPosition(0, Cam.Y + spd);
            Position.Move(black, 0, spd);
            game.ui.Move(0, spd);
            foreach (Instance bg in stage.backgrounds) {
                Position.Move(bg, 0, spd * 0.15f);
            }
            Position.Move(stage.groundHole, 0, spd * 0.15f);
            
            if (blackAlpha > 0.99f) {
                stage.endStage = true;
            }
        }
    }
    
    private IEnumerator MoveDown(float x0, float y0, float x, float y, float speed) {
        var posX = x0;
        var posY = y0;
        // t grows each tick and every lerp starts from the current position, so the motion
        // accelerates toward the target. The target Y is re-read from the player every tick. Once
        // t reaches 1, Mathf.Lerp clamps, so the last tick lands exactly; a zero distance gives an
        // infinite step and lands in one tick.
        var step = speed / Position.Distance(posX, posY, x, y) * Time.fixedDeltaTime;
        var t = 0f;
        if (step > 0) {
            while (t <= 1) {
                t += step;
                y = player.GetY();
                posX = Mathf.Lerp(posX, x, t);
                posY = Mathf.Lerp(posY, y, t);
                Position.Set(this, posX, posY);
                yield return new WaitForFixedUpdate();
            }
        }
        Position.Set(this, posX, posY);
        tweenMoveDown = Utils.StopCoroutines(tweenMoveDown);
    }
    
    public override void Destroy() { 
        base.Destroy();
        if (tweenMoveDown != null) {
            tweenMoveDown = Utils.StopCoroutines(tweenMoveDown);
        }
        if (tweenWaitForFade != null) {
            tweenWaitForFade = Utils.StopCoroutines(tweenWaitForFade);
        }
        if (tweenWaitForJetAnimation != null) {
            tweenWaitForJetAnimation = Utils.StopCoroutines(tweenWaitForJetAnimation);
        }
        if (black != null) {
            black.Destroy();
        }
        teacher.Destroy();
        if (jet != null) {
            jet.Destroy();
        }
    }
}
