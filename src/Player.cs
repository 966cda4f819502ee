/*
 * Drives the player character one grid cell at a time. Move digs the target cell and, if the cell
 * is open, sets a target position, velocity and state. Update then advances the position every
 * frame until it passes that target. Landing and finishing a sideways step both call Fall, which
 * keeps dropping the player a row while the cell below holds no Block, scrolling the stage each
 * time. A shadow sprite follows with its own fade states. An optional telekinesis skill adds
 * orbiting shovel sprites and digs nearby blocks that hold a collectible. Pending animation timers
 * share one coroutine field.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;

public class Player : GridObject
{
    /// <summary>
    /// One shadow sprite resource is shared by all players.
    /// </summary>
    static SpriteResource sprShadow = new SpriteResource("enji_shadow");

    /// <summary>
    /// Move acts only in Idle. Falling and MovingSideways are left by Update once the target
    /// position is passed.
    /// </summary>
    enum State : int
    {
        Idle,
        Falling,
        MovingSideways,
    }
    
    /// <summary>
    /// FadeIn and FadeOut ease the shadow's alpha in Update. Visible and Invisible leave the alpha
    /// untouched.
    /// </summary>
    enum ShadowState : int
    {
        Invisible,
        FadeIn,
        Visible,
        FadeOut,
    }

    private Main  main;
    private Game  game;
    private int   level;
    /// <summary>
    /// vx and vy move the spine every Update. gravity is then added to vy, so it acts from the
    /// second frame of a step onward.
    /// </summary>
    private float vx;
    private float vy;
    private float gravity;
    /// <summary>
    /// gravity0 is the acceleration copied into gravity whenever a step or fall starts. A gravity
    /// of 0 means no acceleration.
    /// </summary>
    private float gravity0;
    /// <summary>
    /// nextX and nextY hold the target position of the current step. Y grows upward here, so a fall
    /// lowers nextY by one cell height.
    /// </summary>
    private float nextX;
    private float nextY;

    private SpineInstance spine;
    private Coroutine     waitUntilIdleAnimation;

    private State        state;
    private Instance     shadow;
    private ShadowState  shadowState;

    private int           telekinesisLevel;
    private List<SpineInstance> shovels;
    /// <summary>
    /// activeShovels counts the orbiting shovels currently shown. A telekinesis dig hides one, and
    /// the dig effect's destroy action shows one again.
    /// </summary>
    private int           activeShovels;
    
    // フィーバー演出の開始を待機中
    private bool waitingForFeverToStart;
    
    public Player(Main main, Game game, Stage stage, GridCell cell, int level) : base(stage, cell)
    {
        this.main  = main;
        this.game  = game;
        this.level = level;

        this.instance = new Instance(stage.GetX(currentCell.col), stage.GetY(currentCell.row));

        // Starts the spine at the cell position with offset 16, -84, playing the looping
        // enji_taiki animation.
        this.spine             = new SpineInstance(instance.X, instance.Y, 16, -84, "enji", "enji_taiki", true);
        this.waitUntilIdleAnimation = null;

        // The shadow is kept 100 units below the spine position, the same offset used wherever it
        // is repositioned.
        this.shadow = new Instance(instance.X, instance.Y - 100);
        Image.Set(this.shadow, sprShadow);
        Position.SetDepth(this.shadow, 0.1f);

        this.state             = State.Idle;
        this.shadowState       = ShadowState.Visible;
        this.vx                = 0;
        this.vy                = 0;
        this.gravity           = 0;
        this.gravity0          = -3;
        this.nextX             = this.spine.X;
        this.nextY             = this.spine.Y;

        this.telekinesisLevel  = 0;
        this.shovels           = new List<SpineInstance>();
        this.activeShovels     = 0;
        
        this.waitingForFeverToStart = false;
    }
    
    public void Update()
    {
        spine.Move(vx, vy);

        if (telekinesisLevel > 0)
        {
            foreach (var shovel in shovels)
            {
                // Each shovel turns 10 degrees per frame and is placed 128 units from the player,
                // at its angle plus 30 degrees.
                shovel.Rotate(shovel.imageAngle - 10);
                shovel.SetPosition(spine.X + Position.LengthDirX(128, shovel.imageAngle + 30), spine.Y + Position.LengthDirY(128, shovel.imageAngle + 30));
            }
        }

        // Gravity is added after the move, so the first frame of a step uses the initial vy
        // unchanged.
        vy += gravity;
        if (state == State.Falling)
        {
            // Arrival while falling means Y has reached or passed nextY. Fall is tried first: if
            // the next row is open, the fall continues with a new target. Otherwise the player
            // snaps to the target and lands.
            if (spine.Y <= nextY && !Fall())
            {
                spine.SetPosition(nextX, nextY);
                vy                = 0;
                gravity           = 0;
                state             = State.Idle;
                // Pans the landing sound by column, with column 2 at the center: column 0 gives -1
                // and column 4 gives +1.
                game.audioPlayer.PlayPanned(AudioPlayer.SE.Land, (this.currentCell.col - 2) * 0.5f);
                // The idle animation is queued only when the stage allows moving and no fever
                // intro is waiting, so the fever animation is not cut short.
                if (stage.canMove && !waitingForFeverToStart )
                {
                    if (waitUntilIdleAnimation != null)
                    {
                        waitUntilIdleAnimation = Utils.StopCoroutines(waitUntilIdleAnimation);
                    }
                    waitUntilIdleAnimation = Utils.WaitUntilAction(0.1f, () =>
                    {
                        spine.Play("enji_taiki", true);
                    });
                }
                // A smoke effect plays under the landing point and removes itself after its timer
                // runs out.
                var smoke = new SpineInstance(spine.X, spine.Y - 100 - 8, 0, 0, "block", "smoke", false);
                smoke.SetDepth(-4);
                smoke.SetTimer(3);
                stage.spineInstances.Add(smoke);
                shadowState = ShadowState.Visible;
                Image.SetVisible(shadow, true);
                Position.Set(shadow, spine.X, spine.Y - 100);
            }
            Position.Set(instance, spine.X, spine.Y);
        }
        else
        {
            // A sideways step starts with an upward vy that gravity pulls back. Y is clamped so
            // the hop never sinks below the target row.
            if (spine.Y < nextY)
            {
                spine.SetPosition(spine.X, nextY);
                gravity = 0;
            }
            // Arrival is detected when X passes nextX in the direction of vx. The player then
            // snaps exactly onto the target.
            if ((vx > 0 && spine.X >= nextX) ||
                (vx < 0 && spine.X <= nextX))
            {
                spine.SetPosition(nextX, nextY);
                vx      = 0;
                gravity = 0;
                // After a sideways step, the player drops if the new cell has an open cell below;
                // otherwise it goes back to Idle.
                if (!Fall())
                {
                    state = State.Idle;
                }
            }
            Position.Set(shadow, spine.X, spine.Y - 100);
            Position.Set(instance, spine.X, spine.Y);
            // Each frame the alpha moves halfway toward its target, so a fade-out from 1 goes 0.5,
            // 0.25, 0.125 and so on.
            switch (shadowState)
            {
                case ShadowState.FadeIn:  Image.SetAlpha(shadow, Mathf.Lerp(shadow.imageAlpha, 1, 0.5f)); break;
                case ShadowState.FadeOut: Image.SetAlpha(shadow, Mathf.Lerp(shadow.imageAlpha, 0, 0.5f)); break;
            }
        }
    }

    void SetCell(GridCell cell)
    {
        this.currentCell = cell;
    }

    /// <summary>
    /// Moves one row down only if the cell below exists and holds no Block, and returns false
    /// otherwise without changing anything.
    /// </summary>
    public bool Fall()
    {
        GridCell nextCell = stage.GetCell(currentCell.col, currentCell.row + 1);

        if (nextCell != null && !(nextCell.gridObject is Block))
        {
            SetCell(nextCell);
            // Lowers the target by one cell instead of recomputing it from the current Y, so
            // repeated falls build on each other row by row.
            nextY     -= Stage.CELLHEIGHT;
            // The grid is scrolled once for every row fallen.
            stage.ScrollGrid();
            state      = State.Falling;
            gravity    = gravity0;
            shadowState = ShadowState.Invisible;
            Image.SetVisible(shadow, false);
            return true;
        }
        return false;
    }

    /* 
     * x = -1...左
     * x =  1...右
     * y =  1...下
     */
    public bool Move(int x, int y)
    {
        // Returns true only when the player starts moving into the cell. A dig that leaves the
        // cell blocked returns false.
        if (state != State.Idle) { return false; }
        // While the fever intro is waiting, the move animations and idle timer are skipped so the
        // phone animation keeps playing.
        if (!waitingForFeverToStart)
        {
            if (x > 0)
            {
                spine.Play("enji_right", false);
            }
            else if (x < 0)
            {
                spine.Play("enji_left", false);
            }
            else
            {
                spine.Play("enji_nomal", false);
            }
            if (waitUntilIdleAnimation != null)
            {
                waitUntilIdleAnimation = Utils.StopCoroutines(waitUntilIdleAnimation);
            }
            // Any pending idle timer is stopped first, so only the newest timer switches back to
            // enji_taiki, after a 0.7 delay.
            waitUntilIdleAnimation = Utils.WaitUntilAction(0.7f, () =>
            {
                spine.Play("enji_taiki", true);
            });
        }
        if (telekinesisLevel > 0)
        {
            // Telekinesis scans a diamond of radius 3 around the target cell, not around the
            // player. It digs blocks holding a collectible until max is reached. max is skill 2's
            // initial value plus its per-level value times (level − 1); for example initial 2,
            // step 1 and level 3 give 4.
            int range = 3;
            int count = 0;
            int max = game.skillsLoader.GetInitialValue(2) + game.skillsLoader.GetLevelUpValue(2)*(telekinesisLevel-1);
            for (int j = range * (-1); j <= range; j++)
            {
                for (int i = range * (-1); i <= range; i++)
                {
                    if (Mathf.Abs(i) + Mathf.Abs(j) > range) continue; //四角で選択しているのでひし形に絞る

                    if (i == 0 && j == 0) continue;

                    GridCell cell = stage.GetCell(currentCell.col + x + i, currentCell.row + y + j);
                    if (cell != null && cell.gridObject is Block)
                    {
                        Block block = (Block)cell.gridObject;
                        if (block.HoldsHaniwa())
                        {
                            // The dig direction is the sign of the offset from the player's cell:
                            // an offset (x+i, y+j) of (2, -1) digs as (1, -1).
                            block.Dig(level, System.Math.Sign(x+i), System.Math.Sign(y+j));
                            count++;
                            // If the block had no shovel effect yet, one orbiting shovel is
                            // hidden. If its earlier effect is still on stage, that effect is
                            // flagged for removal and the new one replaces it.
                            if (block.shovel == null)
                            {
                                activeShovels = Mathf.Max(0, activeShovels - 1);
                                shovels[activeShovels].SetVisible(false);
                            }
                            else if (stage.spineInstances.Contains(block.shovel))
                            {
                                block.shovel.destroy = true;
                            }
                            float xx = stage.GetX(cell.col);
                            float yy = stage.GetY(cell.row);
                            // The effect is drawn on the side of the block facing away from the
                            // player. A block straight above or below gets a random side.
                            float side = System.Math.Sign(xx - instance.X);
                            if (side == 0)
                            {
                                side = Utils.PickOne(1f, -1f);
                            }

                            var shovel = new SpineInstance(xx - (side * Stage.CELLWIDTH * 0.5f), yy + UnityEngine.Random.Range(-Stage.CELLHEIGHT * 0.3f, Stage.CELLHEIGHT * 0.3f), 0, 0, "skill_magnet", "skill_magnet", false);
                            shovel.SetDepth(-2);
                            shovel.SetScale(side, 1);
                            shovel.SetTimer(1);
                            stage.spineInstances.Add(shovel);
                            block.shovel = shovel;
                            // When the dig effect ends, one orbiting shovel becomes visible again,
                            // with the count capped at the list size.
                            shovel.SetDestroyAction(() =>
                            {
                                if (telekinesisLevel > 0)
                                {
                                    shovels[Mathf.Min(shovels.Count - 1, activeShovels)].SetVisible(true);
                                    activeShovels = Mathf.Min(shovels.Count, activeShovels + 1);
                                }
                            });
                            // The inner and outer loops both stop once max blocks have been dug.
                            if (count >= max) break;
                        }
                    }
                }
                if (count >= max) break;
            }
        }
        GridCell nextCell   = stage.GetCell(currentCell.col + x, currentCell.row + y);
        if (nextCell != null)
        {
            // A block in the target cell is dug first, and the dig is counted in save data.
            if (nextCell.gridObject is Block)
            {
                Block block = (Block) nextCell.gridObject;
                block.Dig(level, x, y);
                game.saveDataManager.saveData.digCount++;
            }
            // The cell is checked again after Dig, because digging may have emptied it, and then
            // the same call moves into it.
            if (!(nextCell.gridObject is Block))
            {
                SetCell(nextCell);
                vx      = 0;
                vy      = 0;
                gravity = 0;
                nextX   = spine.X + Stage.CELLWIDTH * x;
                nextY   = spine.Y - Stage.CELLHEIGHT * y;
                // A downward move starts at vy -20, with gravity -3 added per frame, until Update
                // sees Y pass nextY.
                if (y > 0)
                {
                    vy    = -20;
                    gravity = gravity0;
                    state = State.Falling;
                }
                else
                {
                    // A sideways move covers a quarter cell per frame, so it arrives after four
                    // frames. The hop starts at vy 7.5 and rises 7.5, 4.5, 1.5, then falls 1.5.
                    vx = x * Stage.CELLWIDTH / 4f;
                    vy = 15 / 2f;
                    gravity = gravity0;
                    state = State.MovingSideways;
                    game.audioPlayer.Play(AudioPlayer.SE.Sidestep);
                    // The shadow fades out when the cell below the destination is open, since the
                    // player will fall after arriving.
                    GridCell next2Cell = stage.GetCell(nextCell.col, nextCell.row + 1);
                    if (next2Cell != null && !(next2Cell.gridObject is Block))
                    {
                        shadowState = ShadowState.FadeOut;
                    }
                }
                return true;
            }
        }
        // With telekinesis active, a blocked move still checks whether the player can drop.
        if (telekinesisLevel > 0)
        {
            Fall();
        }
        return false;
    }

    /// <summary>
    /// true plays the one-shot jump animation; false returns to the looping idle animation.
    /// </summary>
    public void Bounce(bool bounce)
    {
        if (bounce)
        {
            spine.Play("enji_jump", false);
        }
        else
        {
            spine.Play("enji_taiki", true);
        }
    }

    public Instance GetInstance()
    {
        return instance;
    }

    public GridCell GetCell()
    {
        return currentCell;
    }

    public float GetX()
    {
        return spine.X;
    }

    public float GetY()
    {
        return spine.Y;
    }

    public int GetStratum()
    {
        return currentCell.stratum;
    }

    public void IncreaseLevel(int amount)
    {
        level += amount;
    }

    /// <summary>
    /// A level of 0 turns the skill off by destroying and clearing every shovel.
    /// </summary>
    public void UseTelekinesis(int skillLevel = 0)
    {
        telekinesisLevel = skillLevel;
        if (telekinesisLevel > 0)
        {
            // Adds 2 + level shovels spaced evenly from a random start angle; level 2 gives 4
            // shovels 90 degrees apart. They are appended to the existing list rather than
            // replacing it.
            int shovelCount = 2 + telekinesisLevel;

            var startAngle = Random.Range(0f, 360f);
            for(int i = 0; i < shovelCount; i++)
            {
                var shovel = new SpineInstance(spine.X, spine.Y, 0, 0, "skill_magnet_idle", "skill_magnet", true);
                shovel.Rotate(startAngle + 360f / shovelCount * i);
                shovel.SetDepth(-2);
                shovels.Add(shovel);
            }
            // The list is shuffled, so the shovel hidden by each dig is picked at random.
            Utils.Shuffle(shovels);
            activeShovels = shovelCount;
        }
        else
        {
            foreach (var shovel in shovels)
            {
                shovel.Destroy();
            }
            shovels.Clear();
        }
    }
    
    /// <summary>
    /// Plays the phone animation and sets the waiting flag, which blocks move and landing
    /// animations. After a 0.9 delay it returns to idle, starts the stage fever and clears the
    /// flag.
    /// </summary>
    public void StartFever()
    {
        spine.Play("enji_phone", false);
        waitingForFeverToStart = true;
        if (waitUntilIdleAnimation != null)
        {
            Utils.StopCoroutines(waitUntilIdleAnimation);
        }
        waitUntilIdleAnimation = Utils.WaitUntilAction(0.9f, () =>
        {
            spine.Play("enji_taiki", true);
            
            stage.StartFever();
            waitingForFeverToStart = false;
        });
    }

    public void Pause(bool paused)
    {
        this.spine.Pause(paused);
    }

    /// <summary>
    /// Stops any pending animation timer so its callback cannot touch the spine after it is
    /// destroyed. Then removes the spine, the shadow and every shovel.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        if (waitUntilIdleAnimation != null)
        {
            waitUntilIdleAnimation = Utils.StopCoroutines(waitUntilIdleAnimation);
        }
        spine.Destroy();
        shadow.Destroy();
        foreach (var shovel in shovels)
        {
            shovel.Destroy();
        }
        shovels.Clear();
    }
}
