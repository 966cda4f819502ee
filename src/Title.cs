/*
 * Runs the title room: it builds a layered playground scene with the player, the teacher, drifting
 * clouds and haniwa figures, then steps everything each frame through a fixed order of priority in
 * Update. A black overlay fades out first, and set alpha thresholds during that fade start the
 * roulette wheel, the UI, the video bonus coin stack and the banner ad. Newly collected haniwa are
 * queued as cut-ins and shown one per SawHaniwa call. After that, either the tutorial or normal
 * tapping takes over. StartStage switches to a descent mode in which the player sinks and the
 * camera follows, and the room hands over to a new Stage once the player passes playerStopY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic;

public class Title: Room
{
    /// <summary>
    /// At most one bubble exists at a time; AddThoughtBubble only creates one while this is null
    /// and no sub-UI is open.
    /// </summary>
    public ThoughtBubble thoughtBubble;
    public bool animateUI;
    /// <summary>
    /// Current alpha of the black overlay; Update eases it toward 0 each frame, and StartRoulette
    /// and the open roulette wheel pin it at 0.5.
    /// </summary>
    public float fadeAlpha;

    /// <summary>
    /// Ids of collected haniwa not yet in haniwaSeen, in shuffled order; index 0 is the cut-in on
    /// screen, and SawHaniwa removes it.
    /// </summary>
    private List<int> haniwaCutIns;
    /// <summary>
    /// Static scenery and shadows; Destroy tears them all down together, so anything added through
    /// AddInstance is owned here.
    /// </summary>
    private List<Logic.Instance> instances;
    private List<Cloud> clouds;
    private List<TitleHaniwa> titleHaniwas;
    /// <summary>
    /// Debris spawned when the descent starts; Update steps it and removes entries whose destroy
    /// flag is set.
    /// </summary>
    private List<StageObject> debrii;

    private SpineInstance player;
    private SpineInstance dust;
    private SpineInstance hole;
    private SpineInstance teacher;
    private SpineInstance teacherJet;

    /// <summary>
    /// Set by StartStage; while true, Update moves the player down instead of handling taps.
    /// </summary>
    private bool move;
    private bool fadeIn;
    /// <summary>
    /// True from Land until the teacher settles at Y -101; while false and the teacher exists,
    /// Update keeps offering a thought bubble.
    /// </summary>
    private bool landing;
    /// <summary>
    /// canShowAd asks Update to show the banner; adShowing stops repeated attempts once it is up.
    /// HideAd clears both.
    /// </summary>
    private bool canShowAd;
    private bool adShowing;
    private bool countCoins;
    /// <summary>
    /// Tells the end of the fade whether SetUI still has to run; CloseRoulette clears it so the
    /// title UI is reloaded after the wheel.
    /// </summary>
    private bool uiSet;
    /// <summary>
    /// When set, SawHaniwa opens the roulette after the last cut-in instead of finishing the fade.
    /// </summary>
    private bool startRouletteAfterHaniwaCutIns;

    /// <summary>
    /// Full-screen fade overlay; it exists only while a fade runs and is destroyed once fadeAlpha
    /// drops below 0.1.
    /// </summary>
    private Logic.Instance black;
    private Logic.Instance badge;
    private Logic.Instance badge2;
    private UITextPro nextAreaReadyText;

    /// <summary>
    /// Eased from 0 toward 1 and used as the lerp factor, so the camera starts slowly and then
    /// locks onto its target.
    /// </summary>
    private float camSpeed;
    /// <summary>
    /// Y at which the descending player hands over to the stage: minus the row count of stratum 1,
    /// area 0, times Stage.CELLHEIGHT.
    /// </summary>
    private float playerStopY;
    /// <summary>
    /// UI offset still to undo during the descent; starts at 256, matching the 256 the stage UI is
    /// shifted by in StartStage.
    /// </summary>
    private float stageUIPos;
    /// <summary>
    /// Alpha at which the current fade counts as finished; 0.6 leaves the screen dim for cut-ins,
    /// 0.1 ends the fade fully.
    /// </summary>
    private float fadeAlphaTarget;
    private float teacherJetScale;
    /// <summary>
    /// Lerp factor for the teacher's landing: 0.1 while the jet is shown, raised to 0.75 once it is
    /// removed.
    /// </summary>
    private float teacherLandingValue;
    /// <summary>
    /// Corkboard Y from the previous frame; the difference moves the roulette badges so they ride
    /// along with the board.
    /// </summary>
    private float corkboardPrevY;

    private Stage stage;
    /// <summary>
    /// Tap area around the teacher, fixed at construction: with the teacher at (263, -101) it spans
    /// X 199 to 327 and Y -301 to 99.
    /// </summary>
    private Rect teacherRect;
    /// <summary>
    /// Frame counter for the badge pop-in; reset to 0 whenever a badge is added.
    /// </summary>
    private int t;
    /// <summary>
    /// Coin count shown in the UI; Update steps it toward the real total through game.CountCoins,
    /// so gains count up visibly.
    /// </summary>
    private long coinsDisplay;
    private RouletteWheel rouletteWheel;
    private TitleHaniwa bonusHaniwa;
    private CoinStack coinStack;
    private Coroutine tweenCountCoins;
    private List<RouletteBadge> rouletteBadges;
    private UIElement corkboard;

    /// <summary>
    /// Builds the whole scene, resets daily counters on a new day, queues cut-ins, decides on the
    /// video bonus and queues at most one tutorial chain. With animateUI false the UI is loaded at
    /// once instead of after the fade.
    /// </summary>
    public Title(Game game, bool animateUI = true): base(game)
    {
        this.animateUI = animateUI;

        Logic.Cam.SetPosition(0, 0);

        this.player = new SpineInstance(0, -245, 16, -84, "enji", "enji_taiki");
        this.player.SetDepth(-1);

        this.dust = null;
        this.hole = null;

        this.game.tapjoyAgent.Connect();

        // On the first startup of a new day, roulette and the daily counters are reset and saved;
        // startups is set to 1, not 0, to count this one.
        if (this.game.timeKeeper.NewDay())
        {
            Debug.Log("New day!");
            this.game.saveDataManager.ResetRoulette();
            this.game.saveDataManager.saveData.todaysVideoViews = 0;
            this.game.saveDataManager.saveData.todaysGameStartups = 1;
            this.game.saveDataManager.saveData.todaysPlays = 0;
            this.game.saveDataManager.Save();
        }

        if (this.game.saveDataManager.saveData.todaysGameStartups == 1)
        {
            this.game.tapjoyAgent.SetCohortTodaysStartups();
        }

        this.instances = new List<Logic.Instance>();

        Logic.Instance playerShadow = new Logic.Instance(this.player.X, this.player.Y - 96);
        Logic.Image.Set(playerShadow, new Logic.SpriteResource[] { this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_SHADOW_BOY) });
        Logic.Position.SetDepth(playerShadow, 2);
        this.instances.Add(playerShadow);

        this.move = false;
        this.camSpeed = 0;
        // The stage's own first rows determine how far the player must sink before the Stage room
        // takes over.
        this.playerStopY = -this.game.stageLoader.GetStratumRows(1, 0) * Stage.CELLHEIGHT;
        this.stageUIPos = 256;
        this.fadeIn = false;
        this.fadeAlpha = 1;
        this.landing = false;

        this.bonusHaniwa = null;
        this.rouletteWheel = null;

        this.canShowAd = false;
        this.adShowing = false;

        this.uiSet = false;

        // Areas with no sky sprite of their own fall back to area 1's sprite; the background below
        // does the same.
        Logic.SpriteResource skySprite = this.game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_SKY[this.game.CurrentArea]);
        if (skySprite == null)
        {
            skySprite = this.game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_SKY[1]);
        }
        Logic.Instance sky = this.AddInstance(0, 0, skySprite, 20);
        Logic.Image.SetScale(sky, 2);

        Logic.SpriteResource backgroundSprite = this.game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_BACKGROUND[this.game.CurrentArea]);
        if (backgroundSprite == null)
        {
           backgroundSprite = this.game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_BACKGROUND[1]);
        }
        this.AddInstance(0, 227, backgroundSprite, 12);
        this.AddInstance(-108.5f, -111f, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_SWINGS), 11);
        this.AddInstance(0, -172, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_GROUND_2), 13);
        this.AddInstance(0, -273.5f, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_GROUND_3), 10);
        this.AddInstance(0, -520, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_GROUND_1), 3);
        // Placed where the camera ends the descent (playerStopY plus Stage.CAM_OFFSET), so the
        // stage backdrop is already in view when the room switches.
        Logic.Instance stageBackground = this.AddInstance(0, this.playerStopY + Stage.CAM_OFFSET, this.game.resourceLoader.GetSprite(ResourceLoader.STAGE_BACKGROUND[this.game.CurrentArea, 0]), 100);
        Logic.Image.SetScale(stageBackground, 2);
        this.AddInstance(0, -361.5f, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_SAND_1), 3);
        this.AddInstance(0, -318, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_SAND_2), 6);
        this.AddInstance(0, -273, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_SAND_3), 8);

        this.teacher = new SpineInstance(263, -101, 0, -204, "teacher", "taiki");
        this.teacher.SetDepth(5);
        this.teacherJet = null;
        this.teacherJetScale = 1;
        this.teacherLandingValue = 0.1f;
        this.teacherRect = new Rect(this.teacher.X - 64, this.teacher.Y - 200, 128, 400);

        Logic.Instance teacherShadow = new Logic.Instance(this.teacher.X, this.teacher.Y - 210);
        Logic.Image.Set(teacherShadow, new Logic.SpriteResource[] { this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_SHADOW_TEACHER) });
        Logic.Position.SetDepth(teacherShadow, 5.1f);
        this.instances.Add(teacherShadow);

        this.thoughtBubble = null;
        if (this.game.GetNextAreaUnlockable())
        {
            this.AddThoughtBubble(this.game.textLoader.Get("teacher_msg_next_area"));
        }

        this.clouds = new List<Cloud>();
        // Area 6 gets no clouds. Each cloud picks the area's first sprite, or with even odds the
        // second; an area with no cloud sprite uses area 1's pair.
        if (this.game.CurrentArea != 6)
        {
            Logic.Utils.RepeatAction(10, () =>
            {
                int area = this.game.CurrentArea;
                Logic.SpriteResource cloudSprite = this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_CLOUDS[area]);
                if (cloudSprite == null)
                {
                    area = 1;
                    cloudSprite = this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_CLOUDS[area]);
                }
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
                {
                    cloudSprite = this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_CLOUDS_2[area]);
                }
                // Clouds start anywhere from X -1125 to 375, partly off to the left, and Update
                // wraps them from 631 back to -631.
                this.AddCloud(UnityEngine.Random.Range(-1125f, 375f), UnityEngine.Random.Range(256f, 640f), cloudSprite, 19);
            });
        }

        this.debrii = new List<StageObject>();

        this.haniwaCutIns = new List<int>();
        foreach (SaveDataManager.HaniwaData haniwa in this.game.saveDataManager.saveData.haniwaCollected)
        {

            int id = haniwa.id;
            if (this.game.saveDataManager.saveData.haniwaSeen.Contains(id))
            {
                continue;
            }
            this.haniwaCutIns.Add(id);
        }
        // With new haniwa to show, the fade stops at 0.6 so the cut-ins appear over a dimmed
        // scene; otherwise it fades to 0.1 and ends.
        if (this.haniwaCutIns.Count > 0)
        {
            this.haniwaCutIns.Shuffle();
            Debug.Log(this.haniwaCutIns.Count + " new haniwa!");

            this.FadeIn(0.6f);
        }
        else
        {
            this.FadeIn(0.1f);
        }

        this.titleHaniwas = new List<TitleHaniwa>();
        // Rejection sampling: each start value lies inside a forbidden band, so every loop draws
        // at least once. The first keeps out of -125 to 100, clear of the player.
        float haniwaX = 0;
        Logic.Utils.RepeatAction(2, () =>
        {
            haniwaX= 0;
            while (haniwaX > -125 && haniwaX < 100)
            {
                haniwaX= UnityEngine.Random.Range(-375f, 311f);
            }
            // Tilt is drawn from 30 to 85 minus 90, so -60 to -5 degrees; the middle row uses 30
            // to 135, giving -60 to 45.
            this.AddHaniwa(haniwaX, UnityEngine.Random.Range(-361f, -358f), 4, 1, UnityEngine.Random.Range(30f, 85f) - 90);

            haniwaX = -50;
            // Keeps the middle row clear of -64 to -19, -197 to -139, and of the teacher (with the
            // teacher at 263, 167 to 295).
            while ((haniwaX > -64 && haniwaX < -19) || (haniwaX > -197 && haniwaX < -139) || (haniwaX > this.teacher.X - 96 && haniwaX < this.teacher.X + 32))
            {
                haniwaX = UnityEngine.Random.Range(-343f, 311f);
            }
            this.AddHaniwa(haniwaX, UnityEngine.Random.Range(-288f, -271f), 7, 0.9f, UnityEngine.Random.Range(30f, 135f) - 90);
        });
        // Starting at the teacher's X puts the value inside the band, forcing at least one draw
        // from -128 to 311.
        haniwaX = this.teacher.X;
        while (haniwaX > this.teacher.X - 96 && haniwaX < this.teacher.X + 32)
        {
            haniwaX = UnityEngine.Random.Range(-128f, 311f);
        }
        this.AddHaniwa(haniwaX, UnityEngine.Random.Range(-247f, -237f), 9, 0.8f, UnityEngine.Random.Range(30f, 85f) - 90);

        // The spine haniwa next to the swings serves as the video bonus giver; it is only kept in
        // the field if all the checks below pass.
        TitleHaniwa bonusHaniwa = this.AddHaniwa(-214, -125, 7.5f, 0.9f, 0, true);

        // Wait time in minutes, halved by the roulette item with integer division, so 45 becomes
        // 22.
        int reqTime = this.game.overallSettingsLoader.settings.videoBonusReqTime;
        if (this.game.saveDataManager.RouletteItemIsActive(RouletteItem.Types.HalfMovieBonusWaitTime))
        {
            reqTime /= 2;
        }
        // The bonus needs the wait to have passed, the VideoBonus2 tutorial done, enough plays,
        // and either a connection or the SkipMovie item.
        if (this.game.timeKeeper.MinutesSince(this.game.VideoBonusLastBonusTime) >= reqTime)
        {
            if (this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.VideoBonus2) && this.game.VideoBonusPlayCount >= this.game.overallSettingsLoader.settings.videoBonusReqPlays)
            {
                if (this.game.server.online || this.game.saveDataManager.RouletteItemIsActive(RouletteItem.Types.SkipMovie))
                {
                    this.bonusHaniwa = bonusHaniwa;
                    // The bonus haniwa is paused until AddBonusHaniwa attaches the coin stack
                    // after the fade.
                    bonusHaniwa.Pause(true);
                }
            }
        }

        this.coinsDisplay = this.game.Coins;
        this.countCoins = false;
        this.tweenCountCoins = null;

        this.badge = null;
        this.badge2 = null;
        this.nextAreaReadyText = null;
        this.t = 0;

        this.rouletteBadges = new List<RouletteBadge>();

        // The branches are exclusive, so at most one tutorial chain is queued per visit; only the
        // HaniwaCoinUp branch can add the skill unlock message as well. The intro removes the
        // haniwa, the teacher and its shadow, and cancels the video bonus.
        if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Intro))
        {
            this.game.tutorial.AddMessage(new string[] { "intro_title", "intro_press_play" });

            foreach (TitleHaniwa haniwa in this.titleHaniwas)
            {
                haniwa.Destroy();
            }
            this.titleHaniwas.Clear();

            this.teacher.Destroy();
            this.teacher = null;

            teacherShadow.Destroy();
            this.instances.Remove(teacherShadow);

            this.bonusHaniwa = null;
        }
        else if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Shopping) && this.game.Coins >= this.game.GetLevelUpCost())
        {
            this.game.tutorial.AddMessage(new string[] { "shopping_1", "shopping_2", "shopping_3", "shopping_4" });
        }
        else if (this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Shopping) && !this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Shopping2))
        {
            this.game.tutorial.AddMessage(new string[] { "shopping2_1", "shopping2_2" });
        }
        else if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.HaniwaCoinUp) && this.game.PlayerLevel >= this.game.haniwaLoader.GetHaniwaCoinUpLevels(1)[0])
        {
            this.game.tutorial.AddMessage(new string[] { "haniwa_coin_up" });
            this.game.tapjoyAgent.TrackEvent("チュートリアル", "はにわコインUP", 1);

            if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.SkillUnlock) && this.game.saveDataManager.saveData.skillLevels[0] > 0)
            {
                this.game.tutorial.AddMessage(new string[] { "skill_unlock_1" });
            }
        }
        else if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.SkillUnlock) && this.game.saveDataManager.saveData.skillLevels[0] > 0)
        {
            this.game.tutorial.AddMessage(new string[] { "skill_unlock_1" });
        }
        else if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.UnlockNextArea) && this.game.GetNextAreaUnlockable())
        {
            this.game.tutorial.AddMessage(new string[] { "unlock_area_1", "unlock_area_2" });
        }
        else if (this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.UnlockNextArea) && !this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.UnlockNextArea2))
        {
            this.game.tutorial.AddMessage(new string[] { "unlock_area2_1", "unlock_area2_2" });
        }
        else if (this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.UnlockNextArea2) && !this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.UnlockNextArea3) && this.game.previousRoom is Stage)
        {
            this.game.tutorial.AddMessage(new string[] { "unlock_area3_1" });
        }
        else if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.VideoBonus2) && this.game.saveDataManager.saveData.plays >= 3)
        {
            this.game.tutorial.AddMessage(new string[] { "videobonus_1", "videobonus_2", "videobonus_3" });
        }
        else if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Roulette) && this.game.saveDataManager.saveData.plays >= 6)
        {
            this.game.tutorial.AddMessage(new string[] { "roulette_1" });
        }

        this.corkboard = null;
        this.corkboardPrevY = 0;

        // Without animation the UI is loaded now; otherwise it waits for the end of the fade in
        // Update.
        if (!this.animateUI)
        {
            this.SetUI();
        }

        // While a tutorial is queued the UI stays inactive so its buttons cannot be pressed before
        // the tutorial runs.
        if (this.game.tutorial.IsReady())
        {
            this.game.ui.SetActive(false);
        }

        // Music starts half a second in, and only if nothing is playing already and the intro
        // tutorial is done.
        if (!this.game.audioPlayer.IsMusicPlaying() && this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Intro))
        {
            Logic.Utils.WaitUntilAction(0.5f, () =>
            {
                this.game.audioPlayer.Play(this.game.resourceLoader.GetAudio(ResourceLoader.MUSIC_TITLE), true);
            });
        }

        this.startRouletteAfterHaniwaCutIns = false;
    }

    /// <summary>
    /// Loads the title UI with the displayed coin total, level and area name, attaches one roulette
    /// badge per active roulette item, then after a second starts the coin count-up, adds badges
    /// and may open one prompt.
    /// </summary>
    public void SetUI()
    {
        this.game.ui.Load("ui_title", this.animateUI);
        this.game.ui.UpdateText("coins", string.Format("{0:n0}", this.coinsDisplay));

        this.game.ui.UpdateText("playerlevel", this.game.PlayerLevel.ToString());
        this.game.ui.UpdateText("place", this.game.textLoader.Get("kindergarten_name_" + this.game.CurrentArea));

        Debug.Log("Coins: " + this.game.Coins);

        this.corkboard = this.game.ui.GetElement("title_board");
        // Reset so that on the next frame each badge moves by the board's full Y, placing the
        // badges relative to the board.
        this.corkboardPrevY = 0;

        for (int i = 0; i < this.game.saveDataManager.saveData.activeRouletteItems.Count; i++)
        {
            // Each badge starts at (255, 99) and gets its index, which RouletteBadge can use to
            // lay them out.
            RouletteBadge badge = new RouletteBadge(this.game, this.game.saveDataManager.saveData.activeRouletteItems[i], 255, 99, i);
            this.rouletteBadges.Add(badge);
        }

        if (this.game.tutorial.IsReady())
        {
            this.game.tutorial.DisableTitleButtons();
        }

        this.uiSet = true;

      
            // The handle is kept so StartStage and Destroy can stop this action if the room is
            // left within the second.
            this.tweenCountCoins = Logic.Utils.WaitUntilAction(1.0f, () =>
            {
                this.countCoins = true;
                // Skipped while the roulette wheel is open; StartRoulette removes the badges and
                // would clash with them.
                if (this.rouletteWheel == null)
                {
                    this.AddBadges();
                    // From area 2 on and outside a tutorial, at most one prompt opens: the first
                    // until its flag is saved, then the notification prompt after two area plays.
                    if (this.game.CurrentArea >= 2 && !this.game.tutorial.IsReady())
                    {
                        if (!this.game.saveDataManager.saveData.reviewRequested)
                        {
                            this.RequestReview();
                        }
                        else if (!this.game.saveDataManager.saveData.iosNotificationsChecked && this.game.saveDataManager.saveData.areaPlays >= 2)
                        {
                            this.EnableNotifications();
                        }
                    }
                }
            });
      
    }

    /// <summary>
    /// Adds the pop-in badges: one when the player can afford a level-up beyond level 1, one with
    /// the ready text when the next area can be unlocked. Existing badges are kept, so repeated
    /// calls add nothing twice.
    /// </summary>
    public void AddBadges()
    {
        if (this.badge == null && this.game.Coins >= this.game.GetLevelUpCost() && this.game.PlayerLevel > 1)
        {
            // Restarting t replays the pop-in animation from scale 0.1.
            this.t = 0;

            this.badge = new Logic.Instance(-178, -590);
            Logic.Image.Set(this.badge, new Logic.SpriteResource[] { this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_BADGE_1) });
            Logic.Image.SetScale(this.badge, 0.1f);
            Logic.Position.SetDepth(this.badge, this.game.ui.defaultDepth - 5);
        }
        if (this.badge2 == null && this.game.GetNextAreaUnlockable())
        {
            this.t = 0;

            this.badge2 = new Logic.Instance(-254, -456);
            Logic.Image.Set(this.badge2, new Logic.SpriteResource[] { this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_BADGE_2) });
            Logic.Image.SetScale(this.badge2, 0.1f);
            Logic.Position.SetDepth(this.badge2, this.game.ui.defaultDepth - 5);

            // The ready text shares badge2's lifetime and scale, so RemoveBadges and Update handle
            // the two as a pair.
            this.nextAreaReadyText = new UITextPro(this.game.ui, -254, -446, string.Empty, this.game.textLoader.Get("carpenter_ready"), -1);
            this.nextAreaReadyText.SetFont("regular");
            this.nextAreaReadyText.SetDepth(this.game.ui.defaultDepth - 5.5f);
            this.nextAreaReadyText.SetScale(0.1f, 0.1f);
        }
    }

    public void RemoveBadges()
    {
        if (this.badge != null)
        {
            this.badge.Destroy();
            this.badge = null;
        }
        if (this.badge2 != null)
        {
            this.badge2.Destroy();
            this.badge2 = null;
            this.nextAreaReadyText.Destroy();
            this.nextAreaReadyText = null;
        }
    }

    /// <summary>
    /// Destroys every roulette badge; used when the corkboard is hidden or the room closes.
    /// </summary>
    private void RemoveRouletteBadges()
    {
        foreach (RouletteBadge badge in this.rouletteBadges)
        {
            badge.Destroy();
        }
        this.rouletteBadges.Clear();
    }

    /// <summary>
    /// Starts a fade toward alphaTarget from the current fadeAlpha; an overlay still in place is
    /// reused, so a resumed fade continues from where it stopped.
    /// </summary>
    public void FadeIn(float alphaTarget)
    {
        this.fadeIn = true;
        this.fadeAlphaTarget = alphaTarget;

        if (this.black == null)
        {
            // Created at the camera's current Y and scaled up 12 times, so it covers the screen
            // even after the camera has moved.
            this.black = new Logic.Instance(0, Logic.Cam.Y);
            Logic.Image.Set(this.black, new string[] { "black" });
            Logic.Image.SetScale(this.black, 12);
            Logic.Position.SetDepth(this.black, -50);
        }
    }

    /// <summary>
    /// Creates a sprite at a position and depth and registers it in instances so Destroy removes
    /// it.
    /// </summary>
    private Logic.Instance AddInstance(float x, float y, Logic.SpriteResource sprite, float depth)
    {
        Logic.Instance instance = new Logic.Instance(x,y);
        Logic.Position.SetDepth(instance, depth);
        Logic.Image.Set(instance, new Logic.SpriteResource[] { sprite });
        this.instances.Add(instance);

        return instance;
    }

    private void AddCloud(float x, float y, Logic.SpriteResource sprite, float depth)
    {
        Cloud cloud = new Cloud(x, y);
        Logic.Position.SetDepth(cloud, depth);
        Logic.Image.Set(cloud, new Logic.SpriteResource[] { sprite });
        // A random scale of 0.5 to 1 gives the clouds varied sizes.
        Logic.Image.SetScale(cloud, UnityEngine.Random.Range(0.5f, 1));
        this.clouds.Add(cloud);
    }

    /// <summary>
    /// Adds a title haniwa. With id 0 the id is chosen: first the queued cut-ins in order (the n-th
    /// haniwa shows cut-in n), then a random already seen haniwa, and id 1 if none has been seen.
    /// </summary>
    private TitleHaniwa AddHaniwa(float x, float y, float depth, float scale, float angle, bool spine = false, int id = 0)
    {
        if (id == 0)
        {
            if (this.haniwaCutIns.Count > this.titleHaniwas.Count)
            {
                id = this.haniwaCutIns[this.titleHaniwas.Count];
            }
            else if (this.game.saveDataManager.saveData.haniwaSeen.Count > 0)
            {
                // The int Range excludes its maximum, so the index stays below Count.
                id = this.game.saveDataManager.saveData.haniwaSeen[UnityEngine.Random.Range(0, this.game.saveDataManager.saveData.haniwaSeen.Count)];
            }
            else 
            { 
                id = 1; 
            }
        }

        // The position is offset by length 25 along angle + 90, so the anchor shifts with the
        // tilt.
        TitleHaniwa haniwa = new TitleHaniwa(this.game, x + Logic.Position.LengthDirX(25, angle + 90), y + Logic.Position.LengthDirY(25, angle + 90), id, depth, scale, angle, spine);
        this.titleHaniwas.Add(haniwa);

        return haniwa;
    }

    /// <summary>
    /// Runs one frame. The first matching of four modes runs: fading, showing a haniwa cut-in, the
    /// tutorial, or normal play (descent or taps). Roulette, bubble, coin stack, badges, clouds,
    /// haniwa, landing and ad are stepped afterwards on every frame.
    /// </summary>
    public override void Update()
    {
        if (this.fadeIn)
        {
            Logic.Image.SetAlpha(this.black, this.fadeAlpha);
            // The fade runs slower during tutorials: from 1 it takes 45 frames at 0.05 to fall
            // below 0.1, against 15 frames at 0.15.
            if (this.game.tutorial.IsReady())
            {
                this.fadeAlpha = Mathf.Lerp(this.fadeAlpha, 0, 0.05f);
            }
            else
            {
                this.fadeAlpha = Mathf.Lerp(this.fadeAlpha, 0, 0.15f);
            }

            // When the fade passes 0.5 after Loading or a Stage, a ready roulette opens as a login
            // bonus. With a 0.6 target the fade ends near 0.52, so this waits for the later fade.
            if (this.fadeAlpha < 0.5f)
            {
                if (this.rouletteWheel == null && this.game.saveDataManager.saveData.rouletteReady)
                {
                    if (this.game.previousRoom is Loading || this.game.previousRoom is Stage)
                    {
                        if (this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Roulette) && !this.game.tutorial.IsReady())
                        {
                            this.StartRoulette(true);
                        }
                    }
                }
                
                // Holding the alpha at 0.5 keeps it above the 0.1 target, so the fade never ends
                // and the other modes stay blocked while the wheel is open.
                if (this.rouletteWheel != null)
                {
                    this.fadeAlpha = 0.5f;
                }
            }

            if (this.fadeAlpha < this.fadeAlphaTarget)
            {
                // The overlay is only removed when the fade ends below 0.1; a fade ending at 0.6
                // leaves it up for the cut-ins.
                if (this.fadeAlpha < 0.1f)
                {
                    this.black.Destroy();
                    this.black = null;

                    if (!this.uiSet)
                    {
                        this.SetUI();
                    }

                    // The coin stack appears only at the end of the fade and outside tutorials;
                    // otherwise the eligibility numbers are logged.
                    if (this.bonusHaniwa != null && !this.game.tutorial.IsReady())
                    {
                        this.AddBonusHaniwa(this.bonusHaniwa);
                    }
                    else
                    {
                        Debug.Log("[Video Bonus] mins: " + this.game.timeKeeper.MinutesSince(this.game.VideoBonusLastBonusTime) + ", plays: " + this.game.VideoBonusPlayCount);
                    }

                    if (!this.game.tutorial.IsReady())
                    {
                        this.ShowAd();
                    }
                }

                this.fadeIn = false;
            }
        }
        else if (this.haniwaCutIns.Count > 0)
        {
            // One cut-in at a time: a new sub-UI is opened only after the previous one is gone,
            // and the banner is hidden while it shows.
            if (this.game.ui.sub == null)
            {
                this.game.ui.CreateSubUI("haniwa_cut_in", this.haniwaCutIns[0]);
                this.game.ui.sub.Load("ui_haniwa_cut_in", true);

                this.HideAd();
            }
        }
        else
        {
            if (this.game.tutorial.IsReady())
            {
                // The tutorial is started once and then stepped on every frame it stays ready.
                if (!this.game.tutorial.HasStarted())
                {
                    this.game.tutorial.Start();
                }

                this.game.tutorial.Update();
            }
            else
            {
                if (this.move)
                {
                    // The player sinks 64 units per frame; from Y -245 it passes -600 after 6
                    // frames, and the camera starts to follow from then on.
                    this.player.Move(0, -64);
                    if (this.player.Y < this.playerStopY)
                    {
                        // Crossing playerStopY switches to the stage built in StartStage, unloads
                        // the title resources and starts that stage.
                        this.game.GoToRoom(this.stage);
                        this.game.resourceLoader.UnloadTitle();
                        this.stage.Start();
                    }
                    else if (this.player.Y < -600)
                    {
                        float y = Logic.Cam.Y;

                        this.camSpeed = Mathf.Lerp(this.camSpeed, 1, 0.1f);
                        Logic.Cam.SetPosition(0, Mathf.Lerp(Logic.Cam.Y, this.playerStopY + Stage.CAM_OFFSET, this.camSpeed));
                        // The UI is moved by the camera's step, so it keeps its place on screen as
                        // the camera descends.
                        this.game.ui.Move(0, Logic.Cam.Y - y);

                        // Moves the UI back up 32 per frame until the 256 added in StartStage is
                        // undone, which takes 8 frames.
                        if (this.stageUIPos > 0.1f)
                        {
                            this.game.ui.Move(0, -Mathf.Sign(this.stageUIPos) * 32);
                            this.stageUIPos -= 32;
                        }
                    }
                }
                else
                {
                    // A tap inside teacherRect offers a thought bubble; the mouse is converted
                    // into world coordinates by the UI.
                    if (Input.GetMouseButtonDown(0) && this.game.ui.sub == null)
                    {
                        if (this.teacher != null)
                        {
                            if (this.teacherRect.Contains(new Vector2(this.game.ui.GetMouseX(Input.mousePosition.x), this.game.ui.GetMouseY(Input.mousePosition.y))))
                            {
                                this.AddThoughtBubble();
                            }
                        }
                    }

                    // Called every frame, but AddThoughtBubble only acts when no bubble or sub-UI
                    // exists, so a bubble comes back after it is cleared.
                    if (!this.landing)
                    {
                        if (this.teacher != null)
                        {
                            this.AddThoughtBubble();
                        }
                    }
                }

                // Iterates backwards so RemoveAt does not skip the next entry.
                for (int i = this.debrii.Count - 1; i >= 0; i--)
                {
                    StageObject o = this.debrii[i];
                    o.Update();
                    if (o.destroy)
                    {
                        o.Destroy();
                        this.debrii.RemoveAt(i);
                    }
                }
            }
        }

        if (this.rouletteWheel != null)
        {
            this.rouletteWheel.Update();
        }
        else
        {
            // The coin display counts up only while no roulette wheel is open.
            this.coinsDisplay = this.game.CountCoins(this.coinsDisplay);
        }

        if (this.thoughtBubble != null)
        {
            this.thoughtBubble.Update();
        }

        if (this.coinStack != null)
        {
            this.coinStack.Update();
        }

        if (this.badge != null || this.badge2 != null)
        {
            // t grows by one per frame, so the third Berp argument runs 0.1, 0.2, … and reaches 1
            // at t = 10.
            this.t++;

            if (this.badge != null)
            {
                Logic.Image.SetScale(this.badge, Logic.Utils.Berp(0.1f, 1, this.t * 0.1f));
            }
            if (this.badge2 != null)
            {
                float scale = Logic.Utils.Berp(0.1f, 1, this.t * 0.1f);
                Logic.Image.SetScale(this.badge2, scale);
                this.nextAreaReadyText.SetScale(scale, scale);
            }
        }

        // Each badge moves by the corkboard's Y change since last frame, so the badges follow the
        // board as the UI animates in or out.
        if (this.corkboard != null && this.game.ui.loaded)
        {
            foreach (RouletteBadge badge in this.rouletteBadges)
            {
                Logic.Position.Move(badge, 0, this.corkboard.Y - this.corkboardPrevY);
                badge.Update();
            }

            this.corkboardPrevY = this.corkboard.Y;
        }

        foreach (Cloud c in this.clouds)
        {
            Logic.Position.Move(c, UnityEngine.Random.Range(0.2f, 0.3f) * c.speed, 0);
            // Clouds leaving past X 631 reappear at -631 with the same Y.
            if (c.X > 631)
            {
                Logic.Position.Set(c, -631, c.Y);
            }
        }

        foreach (TitleHaniwa haniwa in this.titleHaniwas)
        {
            haniwa.Update();
        }

        // The teacher eases toward Y -101 while the jet shrinks 0.05 per frame. From -37 at factor
        // 0.1 it passes -90 after 17 frames, with the jet at about 0.15; the jet is then removed
        // and the factor becomes 0.75.
        if (this.landing)
        {
            this.teacher.SetPosition(this.teacher.X, Mathf.Lerp(this.teacher.Y, -101, this.teacherLandingValue));
            if (this.teacherJet != null)
            {
                this.teacherJet.SetPosition(this.teacher.X, this.teacher.Y);
                this.teacherJet.SetScale(this.teacherJetScale);
                this.teacherJetScale -= 0.05f;
                if (this.teacher.Y < -90)
                {
                    this.teacherJet.Destroy();
                    this.teacherJet = null;
                    this.teacherLandingValue = 0.75f;
                }
            }
            // Once within a unit of the ground, the teacher snaps to -101, a dust puff replaces
            // any earlier one, and the player returns to idle.
            if (this.teacher.Y < -100)
            {
                this.teacher.SetPosition(this.teacher.X, -101);

                if (this.dust != null)
                {
                    this.dust.Destroy();
                }
                this.dust = new SpineInstance(this.teacher.X, this.teacher.Y, 0, -220, "block", "smoke", false);
                this.player.Play("enji_taiki");

                this.landing = false;
            }
        }

        if (!this.adShowing && this.canShowAd)
        {
            // An uninitialised banner is initialised, and adShowing is set so initialisation is
            // not repeated; a ready banner is shown, and a failed Show is retried next frame.
            if (!this.game.main.bannerAd.didInit)
            {
                this.game.main.bannerAd.Init();
                this.adShowing = true;
            }
            else if (this.game.main.bannerAd.state == BannerAd.States.Ready)
            {
                this.adShowing = this.game.main.bannerAd.Show();
            }
        }
    }

    /// <summary>
    /// Attaches a coin stack to the given haniwa, or to the last title haniwa when null.
    /// </summary>
    public void AddBonusHaniwa(TitleHaniwa haniwa)
    {
        if (haniwa == null)
        {
            haniwa = this.titleHaniwas[this.titleHaniwas.Count - 1];
        }

        Debug.Log("NEW VIDEO BONUS!!");
        this.coinStack = new CoinStack(this.game, this, haniwa);
    }

    /// <summary>
    /// Creates the teacher's bubble at (145, 180) if none exists and no sub-UI is open; an empty
    /// thought leaves the bubble's content to ThoughtBubble.
    /// </summary>
    public void AddThoughtBubble(string thought = "")
    {
        if (this.thoughtBubble == null && this.game.ui.sub == null)
        {
            this.thoughtBubble = new ThoughtBubble(this.game, this, 145, 180);
            if (!thought.Equals(string.Empty))
            {
                this.thoughtBubble.SetThought(thought);
            }
        }
    }

    public void HideThoughtBubble()
    {
        if (this.thoughtBubble != null)
        {
            this.thoughtBubble.Hide();
        }
    }

    private void EnableNotifications()
    {
        // Only opens when no other sub-UI is up; the banner is hidden first so it does not cover
        // the prompt.
        if (this.game.ui.sub == null)
        {
            this.HideAd();
            this.game.ui.CreateSubUI("push_notification");
            this.game.ui.sub.Load("ui_push_notification", true);
        }
    }

    private void RequestReview()
    {
        // Opens its prompt only when no sub-UI is up and saves reviewRequested, so it is offered
        // once; an event is recorded as well.
        if (this.game.ui.sub == null)
        {
            this.HideAd();
            this.game.ui.CreateSubUI("review_request");
            this.game.ui.sub.Load("ui_review_request", true);
            this.game.saveDataManager.saveData.reviewRequested = true;
            this.game.saveDataManager.Save();

            this.game.tapjoyAgent.TrackEvent("レビュー", "レビュー訴求", 1);
        }
    }

    /// <summary>
    /// Hides the banner and clears both flags; ShowAd must be called again before Update shows it.
    /// </summary>
    public void HideAd()
    {
        this.game.main.bannerAd.Hide();

        this.adShowing = false;
        this.canShowAd = false;
    }

    /// <summary>
    /// Allows the banner when no sub-UI is open, starting a load if nothing has been loaded yet;
    /// Update does the showing.
    /// </summary>
    public void ShowAd()
    {
        if (this.game.ui.sub == null)
        {
            if (this.game.main.bannerAd.state == BannerAd.States.None)
            {
                this.game.main.bannerAd.Load();
            }
            
            this.canShowAd = true;
        }
    }

    /// <summary>
    /// Called when a cut-in is dismissed: saves the id as seen, drops the front of the queue, and
    /// after the last one either opens the roulette or resumes the fade from about 0.52 down to
    /// 0.1.
    /// </summary>
    public void SawHaniwa(int id)
    {
        if (!this.game.saveDataManager.saveData.haniwaSeen.Contains(id))
        {
            this.game.saveDataManager.saveData.haniwaSeen.Add(id);
            this.game.saveDataManager.Save();
        }

        if (this.haniwaCutIns.Count > 0)
        {
            this.haniwaCutIns.RemoveAt(0);
        }

        if (this.haniwaCutIns.Count == 0)
        {
            if (this.startRouletteAfterHaniwaCutIns)
            {
                this.StartRoulette(false);
            }
            else
            {
                this.FadeIn(0.1f);
            }
        }
    }

    /// <summary>
    /// Leaves for the stage. It hides the ad, clears the asset cache, stops the pending coin
    /// action, removes the badges and counts an ignored video bonus. At 0.5 s the start sound
    /// plays, and at 0.7 s the hole, dust, stage UI and Stage are built and the descent begins.
    /// </summary>
    public void StartStage()
    {
        this.HideAd();

        if (Caching.ClearCache())
        {
            Debug.Log("Cleared cache");
        }
        else
        {
            Debug.Log("Could not clear cache");
        }

        if (this.tweenCountCoins != null)
        {
            this.tweenCountCoins = Logic.Utils.StopCoroutines(this.tweenCountCoins);
        }
        this.RemoveBadges();

        // An ignored video bonus is counted, and the third ignore resets the bonus state.
        if (this.coinStack != null)
        {
            this.game.saveDataManager.saveData.videoBonus.ignored++;
            if (this.game.saveDataManager.saveData.videoBonus.ignored >= 3)
            {
                this.game.saveDataManager.ResetVideoBonus();
                this.game.saveDataManager.Save();
            }

           

            this.game.tapjoyAgent.TrackEvent("メインメニュー", "ボーナス表示", "ボーナス無視", null, this.coinStack.reward);

            this.coinStack.Hide();
        }

        Logic.Utils.WaitUntilAction(0.5f, () =>
        {
            this.player.Play("enji_nomal");
            this.game.audioPlayer.StopMusic();
            this.game.audioPlayer.Play(AudioPlayer.SE.Start);
        });

        Logic.Utils.WaitUntilAction(0.7f, () =>
        {
            this.HideThoughtBubble();

            if (this.dust != null)
            {
                this.dust.Destroy();
            }
            this.dust = new SpineInstance(0, this.player.Y - 64, 0, 0, "start", "smoke2", false);
            this.hole = new SpineInstance(0, this.player.Y - 130, 12, 0, "start", "hole", false);
            Logic.Instance ground = this.AddInstance(0, -964, this.game.resourceLoader.GetSprite(ResourceLoader.TITLE_GROUND_HOLE), 9);
            Logic.Image.SetScale(ground, 2);

            this.corkboard = null;
            this.RemoveRouletteBadges();

            int area = this.game.CurrentArea;

            // Before the intro tutorial is done, the stage is built for area 0 and the UI is
            // cleared instead of loading the stage UI.
            if (!this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Intro))
            {
                area = 0;
                this.game.ui.Clear();
            }
            else
            {
                this.game.ui.Load("ui_stage");
                this.game.ui.UpdateText("coins", string.Format("{0:n0}", this.game.Coins));
                // The stage UI starts 256 lower; Update moves it back up during the descent
                // through stageUIPos.
                this.game.ui.Move(0, 256);
            }

            this.stage = new Stage(this.game, area);

            // Setting move hands control to the descent branch of Update; the debris uses the new
            // stage.
            this.move = true;
            Logic.Utils.RepeatAction(5, () =>
            {
                Debris debris = new Debris(stage, UnityEngine.Random.Range(-32f, 32f), this.player.Y - 64 + UnityEngine.Random.Range(-32f, 32f));
                this.debrii.Add(debris);
            });
        });
    }

    /// <summary>
    /// Starts the teacher's jet landing: raises the teacher 64 units, adds the jet, makes the
    /// player jump and adds dust at the player. Update finishes the landing, and it assumes the
    /// teacher exists.
    /// </summary>
    public void Land()
    {
        this.landing = true;

        this.teacher.SetPosition(this.teacher.X, this.teacher.Y + 64);
        this.teacherJet = new SpineInstance(this.teacher.X, this.teacher.Y, 0, -144, "jet", "jet2");
        this.teacherJet.SetDepth(5.1f);

        this.player.Play("enji_jump");
        this.dust = new SpineInstance(this.player.X, this.player.Y, 0, -100, "block", "smoke", false);
    }

    /// <summary>
    /// Opens the roulette wheel over a half-dark screen: fadeAlpha is set to 0.5 with a 0.1 target,
    /// and badges and corkboard are dropped so they do not show over the wheel.
    /// </summary>
    public void StartRoulette(bool loginBonus = true)
    {
        this.fadeAlpha = 0.5f;
        this.FadeIn(0.1f);

        this.RemoveBadges();
        this.RemoveRouletteBadges();

        this.corkboard = null;

        this.rouletteWheel = new RouletteWheel(this.game, loginBonus);
        this.game.ui.SetActive(true);
    }

    /// <summary>
    /// Defers the roulette until SawHaniwa has emptied the cut-in queue.
    /// </summary>
    public void StartRouletteLater()
    {
        this.startRouletteAfterHaniwaCutIns = true;
    }

    /// <summary>
    /// Removes the wheel and hides the UI. Clearing uiSet makes the end of the resumed fade reload
    /// the title UI; queues the second roulette message if due.
    /// </summary>
    public void CloseRoulette()
    {
        if (this.rouletteWheel != null)
        {
            this.rouletteWheel.Destroy();
            this.rouletteWheel = null;
        }

        this.game.ui.Hide();
        this.uiSet = false;

        if (this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Roulette) && !this.game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Roulette2))
        {
            this.game.tutorial.AddMessage(new string[] { "roulette_2" });
        }
    }

    /// <summary>
    /// Hides the UI and asks the open wheel to play a video for another spin.
    /// </summary>
    public void SpinRouletteOnceMore()
    {
        this.game.ui.Hide();

        if (this.rouletteWheel != null)
        {
            this.rouletteWheel.PlayVideo();
        }
    }

    /// <summary>
    /// Releases every object the room created, including the ad, sprites, spine instances, bubble,
    /// coin stack, wheel, pending coin action and badges.
    /// </summary>
    public override void Destroy()
    {
        this.HideAd();

        this.player.Destroy();

        if (this.teacher != null)
        {
            this.teacher.Destroy();
        }
        if (this.dust != null)
        {
            this.dust.Destroy();
        }
        if (this.hole != null)
        {
            this.hole.Destroy();
        }
        if (this.black != null)
        {
            this.black.Destroy();
            this.black = null;
        }
        if (this.teacherJet != null)
        {
            this.teacherJet.Destroy();
        }
        if (this.thoughtBubble != null)
        {
            this.thoughtBubble.Destroy();
        }

        // Destroys the list entries in reverse, then clears each list so its members cannot be
        // destroyed twice.
        for (int i = this.instances.Count - 1; i >= 0; i--)
        {
            this.instances[i].Destroy();
        }
        this.instances.Clear();

        for (int i = this.clouds.Count - 1; i >= 0; i--)
        {
            this.clouds[i].Destroy();
        }
        this.clouds.Clear();

        for (int i = this.debrii.Count - 1; i >= 0; i--)
        {
            this.debrii[i].Destroy();
        }
        this.debrii.Clear();

        for (int i = this.titleHaniwas.Count - 1; i >= 0; i--)
        {
            this.titleHaniwas[i].Destroy();
        }
        this.titleHaniwas.Clear();

        if (this.coinStack != null)
        {
            this.coinStack.Destroy();
        }
        if (this.rouletteWheel != null)
        {
            this.rouletteWheel.Destroy();
        }

        if (this.tweenCountCoins != null)
        {
            this.tweenCountCoins = Logic.Utils.StopCoroutines(this.tweenCountCoins);
        }
        this.RemoveBadges();
        this.RemoveRouletteBadges();
    }
}
