/*
 * Runs a queue of scripted tutorial messages and a modal error popup on top of the game's own UI.
 * Tutorial.AddMessage turns string ids into configured TutorialMessage objects and appends them;
 * Tutorial.Update then advances only the head of that queue each frame. A message shows its
 * overlays once its own frame wait runs out, and either hides itself on a click or waits for
 * Tutorial.NextMessage. NextMessage destroys the head, and Destroy saves completion when a Scenes
 * value was attached and runs that scene's follow-up. Start and End switch the main UI off and
 * back on around a session.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// Owns the queue of pending messages and the shared state that outlives a single message, such as
/// the requirement-focus image.
/// </summary>
public class Tutorial
{
    /// <summary>
    /// Identifies a tutorial whose completion is saved when its last message is destroyed; None
    /// means the message saves nothing.
    /// </summary>
    public enum Scenes
    {
        None = 0,
        Intro = 1,
        Shopping = 2,
        Shopping2 = 3,
        SkillUnlock = 4,
        SkillUnlock2 = 5,
        HaniwaCoinUp = 6,
        UnlockNextArea = 7,
        UnlockNextArea2 = 8,
        UnlockNextArea3 = 9,
        VideoBonus = 10,
        VideoBonus2 = 11,
        Roulette = 12,
        Roulette2 = 13
    }

    Game game;
    /// <summary>
    /// Treated as a FIFO queue: index 0 is the message on screen and the only one that gets
    /// updated.
    /// </summary>
    List<TutorialMessage> messages;
    bool started;
    /// <summary>
    /// Frame countdown set by Wait; reaching zero advances the queue once.
    /// </summary>
    int wait;
    /// <summary>
    /// Created by the "unlock_area_2a" action and freed only by ClearFocus, so it survives after
    /// the message that made it.
    /// </summary>
    Logic.Instance haniwaReqsFocus;
    Coroutine focusTween;

    public Tutorial(Game game)
    {
        this.game = game;
        messages = new List<TutorialMessage>();
        started = false;
        wait = 0;
        haniwaReqsFocus = null;
        focusTween = null;
    }

    /// <summary>
    /// Call once per frame: the head message updates first, then the countdown runs, so a countdown
    /// that hits zero removes the head after it has already had its update for this frame.
    /// </summary>
    public void Update()
    {
        if (messages.Count > 0)
        {
            TutorialMessage current = messages[0];
            current.Update();
        }

        if (wait > 0)
        {
            // Only a positive wait counts down; Wait(3) advances the queue on the third Update
            // after it, and Wait(0) never advances.
            wait--;
            if (wait == 0)
            {
                NextMessage();
            }
        }
    }

    /// <summary>
    /// Does nothing on an empty queue; otherwise the head is destroyed before removal, which may
    /// save progress and end the session (see TutorialMessage.Destroy).
    /// </summary>
    public void NextMessage()
    {
        if (messages.Count > 0)
        {
            messages[0].Destroy();
            messages.RemoveAt(0);
            if (messages.Count == 0)
            {
                // Emptying the queue always ends the session, restoring the main UI.
                End();
            }
            else
            {
                // The new head gets one Update straight away, so it starts its own wait or shows
                // in this same frame instead of the next.
                messages[0].Update();
            }
        }
    }

    public void Wait(int time)
    {
        this.wait = time;
    }

    /// <summary>
    /// Each id adds at most one message, in argument order; ids with no matching case are skipped
    /// silently. Message text is looked up as "tut_" plus the id unless a case names another key.
    /// </summary>
    public void AddMessage(params string[] ids)
    {
        foreach (string id in ids)
        {
            TutorialMessage tmp = null;

            switch (id)
            {
                case "intro_1":
                    // Intro text without the background panel, delayed 10 frames before it shows.
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.Wait(10);
                    break;
                case "intro_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.Wait(10);
                    break;

                case "intro_title":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.Wait(30);
                    break;

                case "intro_press_play":
                    // Empty text means Show never displays the click triangle; with input ignored,
                    // this message only leaves the queue through Tutorial.NextMessage.
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.SetArrow(0, -320);
                    tmp.IgnoreInput();
                    tmp.HighlightButton("enter_stage");
                    // Runs once in Show, turning the highlighted button back on so the player can
                    // press it.
                    tmp.SetAction(() =>
                    {
                        game.ui.EnableButton("enter_stage", 0, true);
                    });
                    break;

                case "intro_stage_1":
                    // yPos is an offset from the camera, so 540 places the text that far from the
                    // view centre on the y axis.
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    // Lights the named third of the screen and dims the other two (see
                    // TutorialMessage.AddColumns).
                    tmp.AddColumns("right");
                    tmp.SetFadeSettings(true, true);
                    tmp.Wait(30);
                    break;

                case "intro_stage_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.AddColumns("left");
                    tmp.SetFadeSettings(true, true);
                    tmp.Wait(10);
                    break;

                case "intro_stage_3":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.AddColumns("center");
                    // intro_stage_3 to intro_stage_7 chain their fade flags so the panel opens
                    // once, stays open through the middle messages and closes after the last.
                    tmp.SetFadeSettings(true, false);
                    tmp.Wait(10);
                    break;

                case "intro_stage_4":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.AddColumns("center");
                    tmp.SetFadeSettings(false, false);
                    break;

                case "intro_stage_5":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.SetArrow(0, 0, false);
                    tmp.AddColumns("center");
                    tmp.SetFadeSettings(false, false);
                    break;

                case "intro_stage_6":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.AddColumns("center");
                    tmp.SetFadeSettings(false, false);
                    break;

                case "intro_stage_7":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 540, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.AddColumns("center");
                    tmp.SetFadeSettings(false, true);
                    break;

                case "intro_stage_8":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.IgnoreInput();
                    tmp.AddColumns("center");
                    // Destroying this message saves the Intro tutorial as done.
                    tmp.EndTutorial(Scenes.Intro);
                    break;

                case "shopping_1":
                    // The shopping_1 to shopping_3 chain uses the same open-once, close-once fade
                    // pattern as the intro stages.
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(true, false);
                    break;

                case "shopping_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(false, false);
                    break;

                case "shopping_3":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(false, true);
                    break;

                case "shopping_4":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.IgnoreInput();
                    tmp.HighlightButton("enter_dojo");
                    tmp.SetArrow(-250, -360);
                    tmp.SetAction(() =>
                    {
                        game.ui.EnableButton("enter_dojo", 0, true);
                    });
                    break;

                case "dojo_1":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.IgnoreInput();
                    // The second argument is passed on to game.ui.HighlightButton as the button's
                    // parameter.
                    tmp.HighlightButton("level_up", 1);
                    tmp.SetArrow(-180, -90);
                    break;
                case "dojo_2":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.IgnoreInput();
                    break;
                case "dojo_3":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.IgnoreInput();
                    tmp.HighlightButton("quit_to_title");
                    // A y scale of -1 mirrors the arrow vertically.
                    tmp.SetArrow(310, 430, true, -1);
                    break;

                case "shopping2_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(true, false);
                    break;
                case "shopping2_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.EndTutorial(Scenes.Shopping2);
                    tmp.SetFadeSettings(false, true);
                    break;

                case "haniwa_coin_up":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.EndTutorial(Scenes.HaniwaCoinUp);
                    break;

                case "skill_unlock_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.EndTutorial(Scenes.SkillUnlock);
                    break;
                case "skill_unlock_2":
                    // Reads the text key "tut_skill_unlock_3", not one built from this id, and
                    // saves SkillUnlock2 just as "skill_unlock_3" does.
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_skill_unlock_3"), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.HighlightButton("use_skill");
                    tmp.IgnoreInput();
                    tmp.SetArrow(-230, -380);
                    tmp.EndTutorial(Scenes.SkillUnlock2);
                    break;
                case "skill_unlock_3":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.EndTutorial(Scenes.SkillUnlock2);
                    break;

                case "unlock_area_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    break;

                case "unlock_area_2":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    tmp.IgnoreInput();
                    tmp.HighlightButton("enter_dojo");
                    tmp.SetArrow(-250, -360);
                    tmp.SetAction(() =>
                    {
                        game.ui.EnableButton("enter_dojo", 0, true);
                    });
                    break;

                case "unlock_area_2a":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    // Input is not ignored here, so a click (once the text is faded in) hides the
                    // message, but the focus image it creates remains until ClearFocus.
                    tmp.SetAction(() =>
                    {
                        haniwaReqsFocus = new Logic.Instance(0, 204);
                        Logic.Image.Set(haniwaReqsFocus, "haniwa_req_focus");
                        Logic.Image.SetScale(haniwaReqsFocus, 5);
                        // Starts at scale 5 and tweens to 4 on both axes; the coroutine handle is
                        // kept so ClearFocus can stop it.
                        focusTween = Logic.Image.TweenToScale(haniwaReqsFocus, 4, 4, 0.5f);
                        Logic.Image.SetAlpha(haniwaReqsFocus, 0.65f);
                        Logic.Position.SetDepth(haniwaReqsFocus, -50);
                    });
                    break;

                case "unlock_area_3":
                    tmp = new TutorialMessage(game, this, string.Empty, yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.DisableBackground();
                    // SetArrow below still creates the black overlay, but with darkening off Show
                    // leaves its alpha unset.
                    tmp.Darken(false);
                    tmp.IgnoreInput();
                    tmp.HighlightButton("unlock_next_area");
                    tmp.SetArrow(0, -200);
                    break;

                case "unlock_area2_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(true, false);
                    break;
                case "unlock_area2_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.EndTutorial(Scenes.UnlockNextArea2);
                    tmp.SetFadeSettings(false, true);
                    break;

                case "unlock_area3_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.EndTutorial(Scenes.UnlockNextArea3);
                    break;

                case "videobonus_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    // fadeIn and fadeOut are both true, the default, so this message grows and
                    // shrinks its own panel.
                    tmp.SetFadeSettings(true, true);
                    tmp.EndTutorial(Scenes.VideoBonus);
                    break;
                case "videobonus_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(true, false);
                    tmp.Wait(30);
                    break;
                case "videobonus_3":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(false, true);
                    tmp.EndTutorial(Scenes.VideoBonus2);
                    break;

                case "roulette_1":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(true, true);
                    tmp.EndTutorial(Scenes.Roulette);
                    break;

                case "roulette_2":
                    tmp = new TutorialMessage(game, this, game.textLoader.Get("tut_" + id), yPos: 0, fontSize: UITextPro.fontSizes.Large);
                    tmp.SetFadeSettings(true, true);
                    tmp.EndTutorial(Scenes.Roulette2);
                    break;

            }
            // tmp stays null for an unknown id, which keeps the queue free of null entries.
            if (tmp != null)
            {
                messages.Add(tmp);
            }
        }
    }

    /// <summary>
    /// Disables the four title buttons, each with a separate sprite name;
    /// TutorialMessage.EnableTitleButtons turns them back on when certain tutorials finish.
    /// </summary>
    public void DisableTitleButtons()
    {
        game.ui.EnableButton("enter_stage", 0, false, "button_play3");
        game.ui.EnableButton("enter_reference", 0, false, "button_zukan3");
        game.ui.EnableButton("enter_dojo", 0, false, "button_shop3");
        game.ui.EnableButton("view_settings", 0, false, "button_settings3");
    }

    /// <summary>
    /// True whenever at least one message is queued, whether or not Start has been called.
    /// </summary>
    public bool IsReady()
    {
        return messages.Count > 0;
    }

    public bool HasStarted()
    {
        return started;
    }

    /// <summary>
    /// Hides the main UI while a tutorial runs; End switches it back on.
    /// </summary>
    public void Start()
    {
        Debug.Log("start tutorial");
        game.ui.SetActive(false);
        started = true;
    }

    public void End()
    {
        Debug.Log("end tutorial");
        game.ui.SetActive(true);
        started = false;
    }

    /// <summary>
    /// Frees the focus image and its tween; both checks let it run safely when no focus exists.
    /// </summary>
    public void ClearFocus()
    {
        if (haniwaReqsFocus != null)
        {
            haniwaReqsFocus.Destroy();
            haniwaReqsFocus = null;
        }
        focusTween = Utils.StopCoroutines(focusTween);
    }
}

/// <summary>
/// One on-screen tutorial step: a text panel that grows in, an optional bobbing arrow, dark and
/// light overlays, a highlighted button and a one-shot action. Setters are called after
/// construction and before the first shown frame.
/// </summary>
public class TutorialMessage
{
    Game game;
    Tutorial tutorial;
    string message;
    int wait;
    /// <summary>
    /// t counts shown frames and drives every bobbing and pulsing motion; camPrevY holds last
    /// frame's camera y so the text can be moved by the difference.
    /// </summary>
    float depth, textAlpha, textTargetAlpha, bgScale, bgTargetScale, yPos, arrowY, t, camPrevY;
    Logic.Instance bg, triangle, arrow, black;
    UITextPro text;
    /// <summary>
    /// hide means the panel is closing and the message will advance once it has shrunk.
    /// </summary>
    bool showing, showBG, awaitInput, hide, fadeOut, darken;
    string highlightAction;
    int highlightActionParam;
    Logic.Instance darkColumn1, darkColumn2, lightColumn;
    /// <summary>
    /// Scene saved as completed when this message is destroyed; None saves nothing.
    /// </summary>
    Tutorial.Scenes endTutorial;
    System.Action action;

    /// <summary>
    /// Every visual is created hidden at positions relative to the current camera y; Show reveals
    /// them on the first frame after any wait.
    /// </summary>
    public TutorialMessage(Game game, Tutorial tutorial, string message, float yPos = 0, UITextPro.fontSizes fontSize = UITextPro.fontSizes.Large)
    {
        this.game = game;
        this.tutorial = tutorial;
        this.message = message;
        this.yPos = yPos;
        // The triangle and text sit one depth step from the panel, the arrow ten, and the black
        // overlay and columns one step the other way.
        this.depth = -75;
        this.showing = false;
        this.hide = false;
        this.wait = 0;
        this.fadeOut = true;
        this.arrowY = 0;
        this.t = 0;
        this.camPrevY = Cam.Y;
        bg = new Logic.Instance(0, Cam.Y + yPos);
        Image.Set(bg, game.resourceLoader.GetSprite(ResourceLoader.TUTORIAL_BACKGROUND));
        // The panel starts with zero height and grows toward bgTargetScale in Update, unless
        // SetFadeSettings opens it at once.
        Image.SetScale(bg, 1, 0);
        Position.SetDepth(bg, depth);
        Image.SetVisible(bg, false);
        triangle = new Logic.Instance(343, Cam.Y + yPos - 64);
        Image.Set(triangle, game.resourceLoader.GetSprite(ResourceLoader.TUTORIAL_TRIANGLE));
        Position.SetDepth(triangle, depth - 1);
        Image.SetVisible(triangle, false);
        arrow = null;
        black = null;
        text = new UITextPro(game.ui, 32, Cam.Y + yPos, string.Empty, message);
        text.SetFont("regular");
        text.SetSize(fontSize);
        text.Align("left");
        text.SetDepth(depth - 1);
        text.SetVisible(false);
        // Wraps text and aligns it to the top-left.
        text.SetWrapping(true, 2.5f, TMPro.TextAlignmentOptions.TopLeft);
        textAlpha = 0;
        textTargetAlpha = 1;
        bgScale = 0;
        bgTargetScale = 1;
        showBG = true;
        darken = true;
        awaitInput = true;
        highlightAction = string.Empty;
        highlightActionParam = 0;
        darkColumn1 = null;
        darkColumn2 = null;
        lightColumn = null;
        endTutorial = Tutorial.Scenes.None;
        action = null;
    }

    public void SetAction(System.Action action)
    {
        this.action = action;
    }

    /// <summary>
    /// Turning fadeIn off opens the panel fully at once; turning fadeOut off makes Hide advance
    /// immediately without the shrink animation.
    /// </summary>
    public void SetFadeSettings(bool fadeIn, bool fadeOut)
    {
        if (!fadeIn)
        {
            bgScale = 1;
            Image.SetScale(bg, 1);
        }
        this.fadeOut = fadeOut;
    }

    /// <summary>
    /// x is absolute while y is relative to the camera, so the arrow is re-placed against Cam.Y
    /// every frame; when darkenBG is set it also creates a screen-covering black image, which Show
    /// dims only if darkening is on.
    /// </summary>
    public void SetArrow(float x, float y, bool darkenBG = true, float yScale = 1)
    {
        if (darkenBG)
        {
            black = new Logic.Instance(0, Cam.Y);
            Image.Set(black, "black");
            Image.SetScale(black, 12);
            Position.SetDepth(black, depth + 1);
            Image.SetVisible(black, false);
        }
        arrow = new Logic.Instance(x, Cam.Y + y);
        Image.Set(arrow, game.resourceLoader.GetSprite(ResourceLoader.TUTORIAL_ARROW));
        Image.SetScale(arrow, 1, yScale);
        Position.SetDepth(arrow, depth - 10);
        Image.SetVisible(arrow, false);
        arrowY = y;
    }

    public void DisableBackground()
    {
        this.showBG = false;
    }

    public void Darken(bool darken)
    {
        this.darken = darken;
    }

    /// <summary>
    /// Stops a click from closing this message and hides the prompt triangle, leaving advancement
    /// to Tutorial.NextMessage.
    /// </summary>
    public void IgnoreInput()
    {
        awaitInput = false;
        Image.SetVisible(triangle, false);
    }

    public void HighlightButton(string action, int param = 0)
    {
        highlightAction = action;
        highlightActionParam = param;
    }

    public void EndTutorial(Tutorial.Scenes scene)
    {
        endTutorial = scene;
    }

    /// <summary>
    /// Splits the view into three equal columns and centres each one at -W/2 + W/3*i + W/6; with a
    /// width of 720 that gives x = -240, 0 and 240. pos must be "left", "center" or "right" to pick
    /// the light column.
    /// </summary>
    public void AddColumns(string pos)
    {
        for (int i = 0; i < 3; i++)
        {
            if ((i == 0 && pos.Equals("left")) || (i == 1 && pos.Equals("center")) || (i == 2 && pos.Equals("right")))
            {
                lightColumn = new Logic.Instance(View.width * -0.5f + View.width / 3 * i + View.width / 6, Cam.Y);
                Image.Set(lightColumn, "white");
                Image.SetVisible(lightColumn, false);
                // Each column is scaled to one third of the view width divided by 128, and 12 on
                // the y axis.
                Image.SetScale(lightColumn, (View.width / 3) / 128, 12);
                Position.SetDepth(lightColumn, depth + 1);
            }
            else
            {
                // The two non-selected columns fill darkColumn1 and then darkColumn2 in
                // left-to-right order.
                if (darkColumn1 == null)
                {
                    darkColumn1 = new Logic.Instance(View.width * -0.5f + View.width / 3 * i + View.width / 6, Cam.Y);
                    Image.Set(darkColumn1, "black");
                    Image.SetVisible(darkColumn1, false);
                    Image.SetScale(darkColumn1, (View.width / 3) / 128, 12);
                    Position.SetDepth(darkColumn1, depth + 1);
                }
                else
                {
                    darkColumn2 = new Logic.Instance(View.width * -0.5f + View.width / 3 * i + View.width / 6, Cam.Y);
                    Image.Set(darkColumn2, "black");
                    Image.SetVisible(darkColumn2, false);
                    Image.SetScale(darkColumn2, (View.width / 3) / 128, 12);
                    Position.SetDepth(darkColumn2, depth + 1);
                }
            }
        }
    }

    public void Wait(int time)
    {
        wait = time;
    }

    /// <summary>
    /// Runs only on the queue head. While a wait is pending it returns before anything else
    /// happens, so nothing is shown or moved and t does not advance.
    /// </summary>
    public void Update()
    {
        if (wait > 0)
        {
            wait--;
            return;
        }

        t++;

        // Panel and triangle are set absolutely against Cam.Y, but the text is shifted by the
        // camera delta, which keeps all three in step with the view.
        Position.Set(bg, 0, Cam.Y + yPos);
        text.Move(0, Cam.Y - camPrevY);
        camPrevY = Cam.Y;
        if (hide)
        {
            // Once the shrinking panel drops below 0.1 the queue advances; from full size that
            // takes five updates after Hide (1, 0.5, 0.25, 0.125, 0.0625).
            if (bgScale < 0.1f)
            {
                tutorial.NextMessage();
            }
        }
        else
        {
            if (!showing)
            {
                // Show runs once, on the first update after the wait ends.
                Show();
            }
            // Eases the text 20% of the way to its target each frame, so alpha after n frames is 1
            // - 0.8^n.
            textAlpha = Mathf.Lerp(textAlpha, textTargetAlpha, 0.2f);
            text.SetAlpha(textAlpha);
            Position.Set(triangle, triangle.X, Cam.Y + yPos - 64 + Mathf.Sin(t * 0.2f) * 4);
            if (awaitInput)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Clicks are ignored until the alpha passes 0.9, which is about 11 frames
                    // after showing (0.8^11 ≈ 0.086).
                    if (textAlpha > 0.9f)
                    {
                        Hide();
                    }
                }
            }
        }
        // Halves the remaining gap each frame, opening the panel (0, 0.5, 0.75 ...) or closing it
        // after Hide sets the target to 0.
        bgScale = Mathf.Lerp(bgScale, bgTargetScale, 0.5f);
        Image.SetScale(bg, 1, bgScale);
        if (arrow != null)
        {
            // Bobs the arrow up to 32 units each side of its camera-relative y.
            Position.Set(arrow, arrow.X, Cam.Y + arrowY + Mathf.Sin(t * 0.1f) * 32);
        }
        if (lightColumn != null)
        {
            Position.Set(lightColumn, lightColumn.X, Cam.Y);
            // Pulses the light column's alpha between 0 and 0.5.
            Image.SetAlpha(lightColumn, 0.5f * (0.5f + Mathf.Sin(t * 0.1f) * 0.5f));
        }
        if (darkColumn1 != null)
        {
            Position.Set(darkColumn1, darkColumn1.X, Cam.Y);
        }
        if (darkColumn2 != null)
        {
            Position.Set(darkColumn2, darkColumn2.X, Cam.Y);
        }
    }

    /// <summary>
    /// Reveals the visuals and applies this message's options, then runs the stored action, so the
    /// action sees the button highlight already set.
    /// </summary>
    public void Show()
    {
        if (showBG)
        {
            Image.SetVisible(bg, true);
        }
        // The triangle is a "click to continue" cue, so it is shown only when input is awaited and
        // there is text.
        if (awaitInput && !message.Equals(string.Empty))
        {
            Image.SetVisible(triangle, true);
        }
        if (arrow != null)
        {
            Image.SetVisible(arrow, true);
        }
        if (darken)
        {
            if (black != null)
            {
                Image.SetAlpha(black, 0.65f);
            }
        }
        if (!highlightAction.Equals(string.Empty))
        {
            // Passes -80 along with the button name and parameter to game.ui.HighlightButton.
            game.ui.HighlightButton(highlightAction, highlightActionParam, -80);
        }
        if (darkColumn1 != null)
        {
            Image.SetAlpha(darkColumn1, 0.5f);
        }
        if (darkColumn2 != null)
        {
            Image.SetAlpha(darkColumn2, 0.5f);
        }
        if (action != null)
        {
            action();
        }
        showing = true;
    }

    /// <summary>
    /// With fadeOut the text and triangle vanish at once and the panel shrinks before Update
    /// advances the queue; without it the queue advances now, inside this call.
    /// </summary>
    public void Hide()
    {
        if (fadeOut)
        {
            hide = true;
            Image.SetVisible(triangle, false);
            text.SetVisible(false);
            bgTargetScale = 0;
        }
        else
        {
            tutorial.NextMessage();
        }
    }

    /// <summary>
    /// Called by Tutorial.NextMessage just before the message leaves the queue; frees every visual
    /// it created.
    /// </summary>
    public void Destroy()
    {
        bg.Destroy();
        triangle.Destroy();
        text.Destroy();
        if (arrow != null)
        {
            arrow.Destroy();
        }
        if (black != null)
        {
            black.Destroy();
        }
        if (lightColumn != null)
        {
            lightColumn.Destroy();
        }
        if (darkColumn1 != null)
        {
            darkColumn1.Destroy();
        }
        if (darkColumn2 != null)
        {
            darkColumn2.Destroy();
        }
        // A finishing message saves completion to disk first and then runs the per-scene
        // follow-up.
        if (endTutorial != Tutorial.Scenes.None)
        {
            game.saveDataManager.CompletedTutorial(endTutorial);
            game.saveDataManager.Save();

            // These scenes give the title buttons back; scenes not listed, such as Intro or
            // UnlockNextArea, only save.
            switch (endTutorial)
            {
                case Tutorial.Scenes.Shopping2:
                case Tutorial.Scenes.SkillUnlock:
                case Tutorial.Scenes.HaniwaCoinUp:
                case Tutorial.Scenes.UnlockNextArea2:
                case Tutorial.Scenes.UnlockNextArea3:
                case Tutorial.Scenes.VideoBonus2:
                case Tutorial.Scenes.Roulette2:
                    EnableTitleButtons();
                    break;
                case Tutorial.Scenes.SkillUnlock2:
                    // Each follow-up checks the room type first and does nothing if another room
                    // is current.
                    if (this.game.currentRoom is Stage)
                    {
                        Stage stage = (Stage)this.game.currentRoom;
                        stage.EndTutorial();
                    }
                    break;
                case Tutorial.Scenes.VideoBonus:
                    if (this.game.currentRoom is Title)
                    {
                        // Sets the video-bonus save fields, then has the title add the bonus.
                        this.game.saveDataManager.saveData.videoBonus.lastBonusTime = this.game.timeKeeper.Default;
                        this.game.saveDataManager.saveData.videoBonus.playCount = 100;
                        this.game.saveDataManager.saveData.videoBonus.ignored = 0;
                        Title title = (Title)this.game.currentRoom;
                        title.AddBonusHaniwa(null);
                    }
                    break;

                case Tutorial.Scenes.Roulette:
                    if (this.game.currentRoom is Title)
                    {
                        // Resets the roulette data, hides the game UI and starts the roulette as a
                        // login bonus.
                        this.game.saveDataManager.ResetRoulette();
                        this.game.ui.Hide();
                        Title title = (Title)this.game.currentRoom;
                        title.StartRoulette(loginBonus: true);
                    }
                    break;

            }
            // Ends the session even if more messages are queued behind this one.
            this.tutorial.End();
        }
    }

    void EnableTitleButtons()
    {
        this.game.ui.EnableButton("enter_stage", 0, true);
        this.game.ui.EnableButton("enter_reference", 0, true);
        this.game.ui.EnableButton("enter_dojo", 0, true);
        this.game.ui.EnableButton("view_settings", 0, true);
    }
}


/// <summary>
/// Modal UI that reports a failed movie load over a dark overlay and, when confirmed on the title
/// screen, reloads that screen.
/// </summary>
public class UIErrorPopup : UI
{
    Popup popup;
    UITextPro text;
    Logic.Instance black;

    /// <summary>
    /// Prepares its own builder and element lists, then creates the popup frame, the message text
    /// and a full-screen black overlay at 75% alpha.
    /// </summary>
    public UIErrorPopup(Main main, Game game) : base(main, game)
    {
        uiBuilder = new UIBuilder(game, this);
        baseFolder = string.Empty;
        uiElements = new List<UIElement>();
        uiElementsToUpdate = new List<UIElement>();
        defaultDepth = -70;
        // The frame sits one depth step from the UI's default and the overlay four steps, so the
        // overlay uses a different depth from the frame.
        popup = new Popup(game, -280, 390, 280, -145, defaultDepth + 1);
        text = new UITextPro(this, 0, 125, string.Empty, game.textLoader.Get("popup_movie_load_failed"));
        text.SetFont("regular");
        text.SetColor(Color.black);
        black = new Logic.Instance(0, 0);
        Logic.Image.Set(black, "black");
        Logic.Image.SetScale(black, 12);
        Logic.Image.SetAlpha(black, 0.75f);
        Logic.Position.SetDepth(black, defaultDepth + 4);
    }

    /// <summary>
    /// Builds the layout only if the file loaded; on failure it just logs, and the popup keeps only
    /// the parts made in the constructor.
    /// </summary>
    public override void Load(string fileName, bool animate = true)
    {
        if (uiBuilder.Load(fileName))
        {
            uiBuilder.Build(animate);
        }
        else
        {
            Debug.Log("Could not load Error Popup UI (lol)");
        }
    }

    /// <summary>
    /// Only "popup_ok" is handled; other actions are ignored.
    /// </summary>
    public override void DoAction(string action, int param = 0)
    {
        switch (action)
        {
            case "popup_ok":
                // Clearing first removes the popup before any room change.
                this.Clear();
                if (game.currentRoom is Title)
                {
                    // Replaces the title room with a new Title built with true.
                    game.GoToRoom(new Title(game, true));
                }
                break;
        }
    }

    /// <summary>
    /// Unlinks itself from game.ui.sub after the base cleanup, then destroys the frame, text and
    /// overlay it created.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        this.game.ui.sub = null;
        popup.Destroy();
        text.Destroy();
        black.Destroy();
    }
}
