/*
 * Runs one digging session on a grid that is GRIDWIDTH columns wide, with about GRIDHEIGHT rows
 * kept live at a time. The constructor fills the grid from weighted random block patterns, Start
 * places the player, camera and background, and Update handles each frame: it reads the mouse to
 * move the player, ticks the timer, drives skills, fever blocks and spawned objects, and returns
 * to Title when the stage ends. The grid scrolls by dropping its first row and appending a new
 * one, and gridRowBase and gridRowCount map absolute row numbers onto the list. UseSkill changes
 * shared state such as timeFrozen, feverMode and the player level, and SkillEnded undoes it. The
 * constructor must run before Start, and Start before Update, because Update uses player and
 * backgrounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic;

public class Stage : Room
{
  /// <summary>
  /// GetX centres the columns on x = 0, so with 5 columns of 150, column 0 sits at -300, column 2
  /// at 0 and column 4 at 300. GetY puts row r at y = -200r, so rows run downward.
  /// </summary>
  public const int GRIDWIDTH = 5;
  public const int GRIDHEIGHT = 12;
  public const float CELLWIDTH = 150;
  public const float CELLHEIGHT = 200;

  /// <summary>
  /// AddGridRow never raises stratum above this cap.
  /// </summary>
  public const int STRATUM_MAX = 6;

  /// <summary>
  /// Passed to Cam.Set as the camera's vertical offset from the player.
  /// </summary>
  public const float CAM_OFFSET = -256f;

  public float attackCoefficient;
  public float defenseCoefficient;
  public float haniwaWeight;
  /// <summary>
  /// Copied with ToArray, so changes here do not reach the shared settings list.
  /// </summary>
  public float[] blockWeight;

  public Player player;

  public int area;
  public int stratum;
  public int bgNum;

  public List<SpineInstance> spineInstances;
  public List<Instance> backgrounds;
  Instance bgFading;

  public bool canMove;

  public bool endStage;

  public Instance groundHole;

  /// <summary>
  /// 0 means off and 1 is set by UseSkill(Fever). StartFever sets 2. New rows are seeded with fever
  /// blocks whenever this is above 0, but Update only runs FeverUpdate on blocks when it is above
  /// 1.
  /// </summary>
  public int feverMode;
  public bool timeFrozen;

  /// <summary>
  /// gridRows holds only the live rows. gridRowBase is the absolute row number of gridRows[0], and
  /// gridRowCount is the absolute number the next added row will get.
  /// </summary>
  List<GridRow> gridRows;
  int gridRowBase;
  int gridRowCount;

  /// <summary>
  /// Absolute row count at which AddGridRow moves to the next stratum.
  /// </summary>
  int nextStratum;

  /// <summary>
  /// Number of consecutive frames the button has been held. It is reset on release or after a move
  /// and is compared with the automaticDigSpeed thresholds.
  /// </summary>
  int mouseDownCount;

  /// <summary>
  /// seconds counts down once per 30 frames counted by t, and meters is derived from the player's
  /// depth.
  /// </summary>
  int meters;
  int seconds;
  int t;

  float playerStartY;

  float camPrevX;
  float camPrevY;
  /// <summary>
  /// Cleared at time-up, which stops the camera, UI and backgrounds from following the player.
  /// </summary>
  bool stageCamActive;

  bool tutorial;
  /// <summary>
  /// In the movement code, step 0 allows only a right move, step 1 only a left move, and steps 2 to
  /// 25 only down moves. Start sets 100 for the skill tutorial, a value that allows no move at all.
  /// </summary>
  int tutorialStep;

  Coroutine startTween;
  Coroutine skillSoundTween;

  SpineInstance countDown;

  /// <summary>
  /// Passed through game.CountCoins every frame so the coin display can step toward the real total.
  /// </summary>
  long coinsDisplayAmount;

  List<StageObject> instances;

  List<Skill> skills;
  List<Block> feverBlocks;

  List<StagePattern> patterns;
  StagePattern currentPattern;
  /// <summary>
  /// Index into currentPattern of the row the next added grid row uses. It is negative during the
  /// empty gap before a pattern starts.
  /// </summary>
  int currentPatternRow;
  int currentPatternPos;

  /// <summary>
  /// Hold thresholds in frames: for a held dig down, for a sideways step into a Block, and for a
  /// sideways step into anything else.
  /// </summary>
  int automaticDigSpeed;
  int automaticDigSpeed_sideways_block;
  int automaticDigSpeed_sideways_empty;

  public Stage(Game game, int area) : base(game)
  {
    this.area = area;
    this.stratum = 0;
    this.bgNum = 0;

    var s = game.overallSettingsLoader.settings;
    attackCoefficient = s.attackCoefficient;
    defenseCoefficient = s.defenseCoefficient;
    blockWeight = s.blockWeight.ToArray();
    haniwaWeight = s.haniwaWeight;

    this.gridRows = new List<GridRow>();
    this.gridRowBase = 0;
    this.gridRowCount = 0;

    // The first stratum change happens once as many rows as the opening stratum holds have been
    // added.
    this.nextStratum = game.stageLoader.GetStratumRows(this.area, this.stratum);

    this.mouseDownCount = 0;

    // Starting at -1 makes the first Update always differ and write the meters text, because the
    // first computed value is 0.
    this.meters = -1;
    this.seconds = s.gameTime;
    this.t = 0;

    this.tutorial = false;
    this.tutorialStep = 0;
    if (area == 0)
    {
      this.tutorial = true;
    }
    
    // SetNextPattern picks from this list by the weight index it gets from the stage loader, so
    // the order of entries matters. The letter codes reach GridRow through GetCurrentPatternRow.
    patterns = new List<StagePattern>
    {
      new StagePattern(new string[,]
      {
        { "b", "b", "b" },
        { "h", "h", "h" },
        { "b", "b", "b" }
      }),
      new StagePattern(new string[,]
      {
        { "e", "b", "e" },
        { "b", "H", "b" },
        { "b", "H", "b" },
        { "e", "b", "e" }
      }),
      new StagePattern(new string[,]
      {
        { "h", "b", "b" },
        { "e", "h", "b" },
        { "b", "e", "h" },
        { "b", "b", "e" }
      }),
      new StagePattern(new string[,]
      {
        { "e", "n", "e", "n", "e" },
        { "b", "e", "b", "e", "b" },
        { "e", "h", "e", "h", "e" }
      }),
      new StagePattern(new string[,]
      {
        { "n", "b", "n" },
        { "e", "H", "e" },
        { "e", "H", "e" }
      }),
      new StagePattern(new string[,]
      {
        { "b", "n", "b" },
        { "b", "e", "b" },
        { "b", "H", "b" },
        { "b", "b", "b" }
      }),
      new StagePattern(new string[,]
      {
        { "b", "b", "b" },
        { "h", "H", "h" },
        { "e", "e", "e" }
      }),
      new StagePattern(new string[,]
      {
        { "n", "b", "b", "b", "b" },
        { "n", "n", "n", "H", "H" },
        { "n", "b", "b", "b", "b" }
      }),
      new StagePattern(new string[,]
      {
        { "n", "b", "b", "b", "n" },
        { "n", "n", "H", "n", "n" },
        { "h", "n", "e", "n", "h" }
      }),
      new StagePattern(new string[,]
      {
        { "h", "e" },
        { "e", "h" },
        { "h", "e" },
        { "e", "h" },
        { "n", "n" }
      }),
      new StagePattern(new string[,]
      {
        { "h", "b", "H", "b", "h" },
        { "e", "h", "e", "h", "e" },
        { "b", "b", "e", "b", "b" }
      }),
      new StagePattern(new string[,]
      {
        { "h", "n", "h" },
        { "n", "H", "n" },
        { "h", "n", "h" }
      })
    };
    currentPattern = null;
    SetNextPattern();
    // SetNextPattern has just set the counter to minus the gap, and this also pushes the first
    // pattern past the opening stratum. For example, a gap of 2 and 3 opening rows give -5, so
    // absolute row 5 is the first row to get pattern row 0.
    currentPatternRow -= game.stageLoader.GetStratumRows(area, 0);

    // set initial landscape
    if (tutorial)
    {
      // The tutorial replaces the random first pattern with a fixed landscape.
      currentPattern = new StagePattern(new string[,]
      {
        { "s", "s", "s", "e", "s" },
        { "e", "s", "s", "s", "e" },
        { "s", "e", "s", "s", "s" },
        { "s", "s", "s", "s", "s" },
        { "s", "s", "h", "s", "s" },
        { "s", "s", "s", "s", "s" },
        { "s", "s", "s", "s", "s" }
      });
      // Starting at -(N+1) means N filler rows plus the special landscape row bring the counter to
      // 0. The fixed pattern's rows therefore begin right after that landscape row, and random
      // patterns resume once they run out.
      currentPatternRow = -(game.stageLoader.GetStratumRows(this.area, 0) + 1);
      Utils.RepeatAction(game.stageLoader.GetStratumRows(this.area, 0), () =>
      {
        AddGridRow();
      });
      GridRow initialTutorialLandscapeRow = AddGridRow();
      string[] initialTutorialLandscapeStrings = new String[5] { "s", "e", "e", "s", "s" };
      initialTutorialLandscapeRow.SetTutorialRow(initialTutorialLandscapeStrings);
      // Tops the grid up to GRIDHEIGHT rows in total.
      while (gridRows.Count < GRIDHEIGHT)
      {
        AddGridRow();
      }
    }
    else
    {
      Utils.RepeatAction(GRIDHEIGHT, () =>
      {
        AddGridRow();
      });
    }

    instances = new List<StageObject>();
    spineInstances = new List<SpineInstance>();

    backgrounds = new List<Instance>();
    bgFading = null;

    skills = new List<Skill>();
    // Creates one Skill for each name in Skill.Types, cast from 0 upward, so skills[num] lines up
    // with the skill numbers the buttons and UseSkill pass.
    for (int i = 0; i < System.Enum.GetNames(typeof(Skill.Types)).Length; i++)
    {
      skills.Add(new Skill(game, this, (Skill.Types)i));
    }
    this.timeFrozen = false;
    this.feverMode = 0;
    this.feverBlocks = new List<Block>();

    this.canMove = false;
    this.stageCamActive = true;
    this.endStage = false;

    startTween = null;
    skillSoundTween = null;

    this.coinsDisplayAmount = game.Coins;

    // Without the roulette item, every held move waits 12 frames. With it, digging down and
    // stepping into a block repeat every 4 frames, and stepping into an empty cell repeats every
    // 8.
    this.automaticDigSpeed = 12;
    this.automaticDigSpeed_sideways_block = this.automaticDigSpeed;
    this.automaticDigSpeed_sideways_empty = this.automaticDigSpeed;
    if (game.saveDataManager.RouletteItemIsActive(RouletteItem.Types.AutomaticDigFaster))
    {
      this.automaticDigSpeed = 4;
      this.automaticDigSpeed_sideways_block = 4;
      this.automaticDigSpeed_sideways_empty = 8;
    }
  }

  public void Start()
  {
    groundHole = new Instance(0, -1928 / 2);
    Position.SetDepth(groundHole, 9);
    Image.Set(groundHole, game.resourceLoader.GetSprite(ResourceLoader.TITLE_GROUND_HOLE));
    Image.SetScale(groundHole, 2f);

    // The start row is the row count of this area's opening stratum, where the tutorial's
    // landscape row also stands. That row index must exist within the first GRIDHEIGHT rows, or
    // the indexing throws.
    GridCell start = gridRows[game.stageLoader.GetStratumRows(this.area, 0)].GetCell((int)Mathf.Floor(GRIDWIDTH / 2f));
    
    // player
    this.player = new Player(game.main, this.game, this, start, game.PlayerLevel);

    this.playerStartY = this.player.GetY();

    this.player.Bounce(true);
    // Input stays disabled until this fires 0.2 s later. The handle is kept so that Destroy can
    // stop it.
    this.startTween = Utils.WaitUntilAction(0.2f, () =>
    {
      this.player.Bounce(false);
      this.canMove = true;
    });
    this.game.audioPlayer.Play(AudioPlayer.SE.Land);
    // Places the landing smoke 100 units below the start row's y and removes it after 2 s.
    var smoke = new SpineInstance(0, GetY(start.row) - (97 + 3), 0f, 0f, "block", "smoke", false, string.Empty);
    smoke.SetDepth(-3, false);
    Utils.WaitUntilAction(2f, () =>
    {
      smoke.Destroy();
    });

    Cam.Set(this.player.GetInstance(), 0f, CAM_OFFSET);
    
    // background
    Instance background = new Instance(0f, Cam.Y);
    Position.SetDepth(background, 100f);
    Image.Set(background, game.resourceLoader.GetSprite(ResourceLoader.STAGE_BACKGROUND[this.game.CurrentArea, this.bgNum]));
    Image.SetScale(background, 2f);
    backgrounds.Add(background);

    this.countDown = null;

    // The first-ever play shows the intro messages. Later, the second skill-unlock message is
    // shown only when the first skill-unlock tutorial is done and skill 0 has a level.
    if (!game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Intro))
    {
      game.tutorial.AddMessage(new string[]
      {
            "intro_stage_1",
            "intro_stage_2",
            "intro_stage_3",
            "intro_stage_4",
            "intro_stage_5",
            "intro_stage_6",
            "intro_stage_7",
            "intro_stage_8"
      });
      game.tutorial.Start();
      game.tapjoyAgent.TrackEvent("チュートリアル", "初回プレイ", 1);
    }
    else if (game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.SkillUnlock)
      && !game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.SkillUnlock2)
      && game.saveDataManager.saveData.skillLevels[0] > 0
    )
    {
      game.tutorial.AddMessage(new string[]
      {
        "skill_unlock_2"
      });
      game.tutorial.Start();
      tutorial = true;
      // With step 100 no move passes the tutorial checks in Update and the timer does not tick, so
      // play waits until EndTutorial clears the flag.
      tutorialStep = 100;
      game.tapjoyAgent.TrackEvent("チュートリアル", "スキル解放", 1);
    }

    // Binds each UI button to the skill with the same number.
    List<UISkillButton> skillButtons = game.ui.GetSkillButtons();
    foreach (UISkillButton b in skillButtons)
    {
      int num = b.GetNum();
      skills[num].Init(num, b);
    }

    // Tutorial sessions start music later, either when the messages run out in Update or in
    // EndTutorial.
    if (this.area > 0 && !tutorial)
    {
      game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_INGAME));
    }
  }

  public void StartTestPlay()
  {
    this.canMove = true;
    // Starting at -1 means the countdown only decrements below zero. It never reaches 0 or 5, so a
    // test play has no time-up and no countdown.
    this.seconds = -1;
  }
  
  public override void Update()
  {
    this.player.Update();
    if (this.stageCamActive)
    {
      // The UI and every background are moved by the camera's vertical change this frame, which
      // keeps them fixed on screen.
      this.camPrevY = Cam.Y;
      Cam.Update();
      game.ui.Move(0f, Cam.Y - this.camPrevY);
      foreach (var b in this.backgrounds)
      {
        Position.Move(b, 0f, Cam.Y - this.camPrevY);
        // New backgrounds, such as the time-freeze overlay, fade in by 0.05 per frame, which takes
        // 20 frames.
        if (b.imageAlpha < 1f)
        {
          Image.SetAlpha(b, b.imageAlpha + 0.05f);
        }
      }
      if (bgFading != null)
      {
        Position.Move(bgFading, 0f, Cam.Y - this.camPrevY);
        // The old background fades out by 0.05 per frame and is destroyed once it is fully
        // transparent.
        if (bgFading.imageAlpha <= 0f)
        {
          bgFading.Destroy();
          bgFading = null;
        }
        else
        {
          Image.SetAlpha(bgFading, bgFading.imageAlpha - 0.05f);
        }
      }
    }

    int lastMeters = this.meters;
    // 0.005 is 1/200, one meter per CELLHEIGHT row. For example, a player 400 units below the
    // start gives (400 + 32) × 0.005 = 2.16, which floors to 2m.
    this.meters = Mathf.FloorToInt((this.playerStartY - this.player.GetY() + 32f) * 0.005f);
    if (this.meters != lastMeters)
    {
      game.ui.UpdateText("meters", this.meters + "m");
    }

    if (this.canMove)
    {
      if (Input.GetMouseButton(0))
      {
        this.mouseDownCount++;
      }
      else
      {
        this.mouseDownCount = 0;
      }
      bool mouseDown = Input.GetMouseButtonDown(0);
      if (mouseDown || this.mouseDownCount > 0)
      {
        if (!game.skillButtonPressing)
        {
          // Mouse y is measured from the bottom of the screen. Only presses below this line, which
          // depends on the view ratio, move the player.
          if (Input.mousePosition.y < Screen.height * 0.5f + 667f * View.viewToScreenRatio - 144f * View.viewToScreenRatio)
          {
            // Presses in the middle third of the screen width dig down. Presses anywhere else step
            // toward the side that was pressed.
            if (Mathf.Abs(Input.mousePosition.x - Screen.width * 0.5f) < Screen.width * (1f / 6f))
            {
              // move down
              if (mouseDown || mouseDownCount >= this.automaticDigSpeed)
              {
                if (feverMode > 0)
                {
                  game.audioPlayer.PlayOne(AudioPlayer.SE.FeverShout1, AudioPlayer.SE.FeverShout2);
                }
                if (!tutorial || (tutorialStep >= 2 && tutorialStep <= 25))
                {
                  if (player.Move(0, 1))
                  {
                    // Scrolls only after a successful move down, which keeps the number of live
                    // rows constant.
                    ScrollGrid();
                    if (tutorial)
                    {
                      tutorialStep++;
                      game.tutorial.NextMessage();
                      // When the tutorial has no more messages, normal play begins: the stage UI
                      // is loaded, the counters are refreshed, the logo is spawned and the music
                      // starts.
                      if (!game.tutorial.IsReady())
                      {
                        tutorial = false;
                        game.ui.Load("ui_stage", true);
                        this.game.ui.UpdateText("coins", string.Format("{0:n0}", this.game.Coins));
                        this.game.ui.UpdateText("meters", this.meters + "m");
                        var logo = new Logo(game, this, 0f, 0f);
                        instances.Add(logo);
                        game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_INGAME));
                      }
                    }
                  }
                }
                mouseDownCount = 0;
                // Skips the sideways code so that one press never moves the player both down and
                // sideways in the same frame.
                goto NoMoveThisFrame;
              }
            }
            // move side
            int move = (int)Mathf.Sign(Input.mousePosition.x - Screen.width * 0.5f);
            // Step 0 allows only a right move and step 1 only a left one. Any later tutorial step
            // blocks sideways moves.
            if (tutorial && ((tutorialStep == 0 && move != 1) || (tutorialStep == 1 && move != -1) || tutorialStep > 1))
            {
              move = 0;
            }
            if (move != 0)
            {
              bool doMove = true;
              // A fresh press moves at once. A held press must reach a threshold, and edge columns
              // use automaticDigSpeed without looking at a neighbour cell, which could lie outside
              // the grid.
              if (!mouseDown)
              {
                GridCell current = this.player.GetCell();
                if(current.col == 0 || current.col == GRIDWIDTH - 1)
                {
                  if(mouseDownCount < this.automaticDigSpeed)
                  {
                    doMove = false;
                  }
                }
                else
                {
                  GridCell sidewaysCell = current.gridRow.GetCell(current.col + move);
                  if(sidewaysCell.gridObject != null && sidewaysCell.gridObject is Block)
                  {
                    if(mouseDownCount < this.automaticDigSpeed_sideways_block)
                    {
                      doMove = false;
                    }
                  }
                  else
                  {
                    if(mouseDownCount < this.automaticDigSpeed_sideways_empty)
                    {
                      doMove = false;
                    }
                  }
                }
              }
              if (doMove)
              {
                if (feverMode > 0)
                {
                  game.audioPlayer.PlayOne(AudioPlayer.SE.FeverShout1, AudioPlayer.SE.FeverShout2);
                }
                if (player.Move(move, 0))
                {
                  if (tutorial && tutorialStep < 2)
                  {
                    tutorialStep++;
                    game.tutorial.NextMessage();
                  }
                }
                // The count is reset only when a move is attempted, so a held press keeps counting
                // toward its threshold.
                mouseDownCount = 0;
              }
            }
          }
        }
      }
    NoMoveThisFrame:;

      if (!this.timeFrozen && !tutorial)
      {
        // timer
        this.t++;
        // 30 frames make one second. The timer stops while time is frozen or the tutorial runs.
        if (this.t >= 30)
        {
          this.t = 0;
          this.seconds--;
          if (this.seconds == 0)
          {
            // At time-up, input stops and a FlyingTeacher is sent to the cell 5 rows above the
            // player, one column inward. Column 4 goes to 3, while column 0 goes to 1 and column 2
            // goes to 3. The camera is then frozen and the UI is hidden.
            this.canMove = false;
            int destCol = this.player.GetCell().col;
            if (destCol >= 4)
            {
              destCol -= 1;
            }
            else
            {
              destCol += 1;
            }
            int destRow = this.player.GetCell().row - 5;
            GridCell dest = this.GetCell(destCol, destRow);
            StageObject teacher = new FlyingTeacher(this.game, this, GetX(dest.col), GetY(dest.row), player, dest);
            instances.Add(teacher);
            stageCamActive = false;
            game.ui.Hide();
          }
          else if (this.seconds == 5)
          {
            // The countdown animation appears at 5 seconds left and is kept at the camera's y
            // until the time runs out.
            this.countDown = new SpineInstance(0f, Cam.Y, 0f, 0f, "end", "end", false, string.Empty);
            this.countDown.SetDepth(-20f, false);
          }
        }
      }
      if (this.seconds <= 5 && this.seconds >= 0)
      {
        this.countDown.SetPosition(0f, Cam.Y);
      }
    }

    // skills
    foreach (var s in this.skills)
    {
      s.Update();
    }
    
    // fever
    if (this.feverMode > 1)
    {
      foreach (GridRow gridRow in this.gridRows)
      {
        for (int i = 0; i < GRIDWIDTH; i++)
        {
          GridCell c = gridRow.GetCell(i);
          if (c.gridObject is Block)
          {
            var block = (Block)c.gridObject;
            block.FeverUpdate();
          }
        }
      }
    }

    // Fills the time gauge from the remaining time, including the fraction of the current second.
    // For example, gameTime 60, seconds 30 and t 15 give (30 - 0.5) / 60 ≈ 0.49.
    game.ui.UpdateGauge("time", (this.seconds - (this.t / 30f)) / game.overallSettingsLoader.settings.gameTime);
    
    this.coinsDisplayAmount = game.CountCoins(this.coinsDisplayAmount);
    
    // Iterates in reverse so that RemoveAt does not shift elements that have not been visited yet.
    for (int i = instances.Count - 1; i >= 0; i--)
    {
      StageObject o = instances[i];
      o.Update();
      if (o.destroy)
      {
        o.Destroy();
        instances.RemoveAt(i);
      }
    }
    
    for (int i = this.spineInstances.Count - 1; i >= 0; i--)
    {
      var s = this.spineInstances[i];
      s.Update();
      if (s.destroy)
      {
        s.Destroy();
        this.spineInstances.RemoveAt(i);
      }
    }

    if (tutorial)
    {
      game.tutorial.Update();
    }
    
    // Leaves only once endStage is set and the camera has stopped at time-up. Quit saves and stops
    // music before the title is loaded, the room is switched and the stage resources are unloaded.
    if (this.endStage && !this.stageCamActive)
    {
      Quit();
      this.game.resourceLoader.LoadTitle();
      var nextRoom = (Title)this.game.GoToRoom(new Title(this.game, true));
      this.game.resourceLoader.UnloadStage();
      nextRoom.Land();
    }
  }

  void SetNextPattern()
  {
    // Does nothing when the area has no patterns, so currentPattern keeps its previous value.
    int patternCount = game.stageLoader.GetAreaStagePatternCount(this.area);
    if (patternCount > 0)
    {
      float[] patternWeights = new float[patternCount];
      float totalWeight = 0f;
      for (int i = 0; i < patternCount; i++)
      {
        patternWeights[i] = game.stageLoader.GetAreaStagePatternWeight(this.area, i);
        totalWeight += patternWeights[i];
      }
      // This is a weighted pick. For example, with weights 1 and 3 and x = 2.5, the first limit of
      // 1 is below x, so j becomes 1 with limit 4 and pattern 1 is chosen, with chances in the
      // ratio 1:3.
      float x = UnityEngine.Random.Range(0f, totalWeight);
      int j = 0;
      float limit = patternWeights[0];
      while (limit < x)
      {
        j++;
        limit += patternWeights[j];
      }

      this.currentPattern = this.patterns[j];

      int spaceMin = game.stageLoader.GetAreaStagePatternSpaceMin(this.area);
      int spaceMax = game.stageLoader.GetAreaStagePatternSpaceMax(this.area);
      // The integer Range excludes its upper bound, so adding 1 gives a gap of spaceMin to
      // spaceMax rows, inclusive.
      this.currentPatternRow = -1 * UnityEngine.Random.Range(spaceMin, spaceMax + 1);
      // The horizontal position is limited by the pattern's width, so that it fits in GRIDWIDTH
      // columns.
      this.currentPatternPos = UnityEngine.Random.Range(0, GRIDWIDTH - currentPattern.GetWidth() + 1);
    }
  }

  GridRow AddGridRow()
  {
    // Each row gets its absolute number and its slice of the current pattern, placed at
    // currentPatternPos.
    GridRow row = new GridRow(game, this, gridRowCount, GetCurrentPatternRow(), currentPatternPos);
    gridRows.Add(row);
    
    if (this.feverMode > 0)
    {
      for (int i = 0; i < GRIDWIDTH; i++)
      {
        this.BlockAddFever(i, gridRowCount - 1);
      }
    }

    // For example, if strata have 10 and 15 rows, adding absolute row 10 moves to stratum 1 and
    // sets the next change at row 25. The saved record keeps the deepest stratum reached.
    if (gridRowCount >= nextStratum)
    {
      stratum = Mathf.Min(stratum + 1, STRATUM_MAX);
      this.game.saveDataManager.saveData.stratumRecord = Mathf.Max(this.stratum, this.game.saveDataManager.saveData.stratumRecord);
      switch (stratum)
      {
        // At strata 3 and 5, the old background image is copied into bgFading, which Update fades
        // out while backgrounds[0] switches to the next image. Once stratum is capped it stays at
        // STRATUM_MAX, so these cases are not repeated.
        case 3:
        case 5:
          {
            bgFading = new Instance(backgrounds[0].X, backgrounds[0].Y);
            Image.Set(bgFading, game.resourceLoader.GetSprite(ResourceLoader.STAGE_BACKGROUND[this.game.CurrentArea, this.bgNum]));
            Image.SetScale(bgFading, 2f);
            Position.SetDepth(bgFading, backgrounds[0].depth - 1);

            bgNum++;
            Image.Set(backgrounds[0], game.resourceLoader.GetSprite(ResourceLoader.STAGE_BACKGROUND[this.game.CurrentArea, this.bgNum]));
            Image.SetScale(backgrounds[0], 2f);
            break;
          }
        default:
          break;
      }
      nextStratum += game.stageLoader.GetStratumRows(this.area, this.stratum);
    }

    gridRowCount++;

    currentPatternRow++;
    // Once the counter is past zero and the pattern has no row at that index, a new pattern and
    // gap are chosen.
    if (currentPatternRow > 0 && GetCurrentPatternRow() == null)
    {
      SetNextPattern();
    }

    return row;
  }

  string[] GetCurrentPatternRow()
  {
    if (currentPattern != null)
    {
      return currentPattern.GetRow(currentPatternRow);
    }
    else
    {
      return null;
    }
  }

  void RemoveGridRow()
  {
    // Removes the oldest row and advances gridRowBase, so absolute row numbers stay valid for the
    // rows that remain.
    gridRows[0].Destroy();
    gridRows.RemoveAt(0);
    gridRowBase++;
  }
  
  public void ScrollGrid()
  {
    // Removing one row and adding one keeps the row count constant while the player descends.
    RemoveGridRow();
    AddGridRow();
  }

  public GridCell GetCell(int col, int row)
  {
    // Takes absolute row numbers and returns null outside the live rows or the columns. For
    // example, with base 3 and count 15, row 5 maps to gridRows[2] and row 2 gives null.
    if (this.gridRowCount > row && row >= this.gridRowBase &&
    col >= 0 && col < GRIDWIDTH)
    {
      return this.gridRows[row - this.gridRowBase].GetCell(col);
    }
    else
    {
      return null;
    }
  }
  
  public float GetX(int col)
  {
    return (-GRIDWIDTH / 2f) * CELLWIDTH + (col + 0.5f) * CELLWIDTH;
  }

  public float GetY(int row)
  {
    return 0 - row * CELLHEIGHT;
  }

  public List<GridRow> GetGridRows()
  {
    return gridRows;
  }

  public void SpawnCoins(int amount, GridCell cell)
  {
    var x = GetX(cell.col);
    var y = GetY(cell.row);
    // Creates one Coin object for each unit of the amount.
    Utils.RepeatAction(amount, () =>
    {
      var coin = new Coin(this, x, y);
      this.instances.Add(coin);
    });

    // The sound is panned from -1 for column 0 to +1 for column 4. Amounts above 9 play the large
    // sound, 4 to 9 the medium one, and 3 or fewer the small one.
    if (amount > 9)
    {
      this.game.audioPlayer.PlayPanned(AudioPlayer.SE.HaniwaGetCoinL, (cell.col - 2) * 0.5f);
    }
    else if (amount > 3)
    {
      this.game.audioPlayer.PlayPanned(AudioPlayer.SE.HaniwaGetCoinM, (cell.col - 2) * 0.5f);
    }
    else
    {
      this.game.audioPlayer.PlayPanned(AudioPlayer.SE.HaniwaGetCoinS, (cell.col - 2) * 0.5f);
    }
  }

  public void SpawnHaniwa(float x, float y, SpriteResource sprite, GridCell cell)
  {
    StageObject haniwa = new FlyingHaniwa(this, x, y, sprite, cell);
    instances.Add(haniwa);
  }

  public void SpawnDebris(float x, float y, int amount)
  {
    Utils.RepeatAction(amount, () =>
    {
      // Each piece is scattered up to 32 units from the given point on each axis.
      StageObject debris = new Debris(this, x + UnityEngine.Random.Range(-32f, 32f), y + UnityEngine.Random.Range(-32f, 32f));
      instances.Add(debris);
    });
  }

  public Main GetMain()
  {
    return game.main;
  }

  public Game GetGame()
  {
    return game;
  }
  
  public void UseSkill(int num)
  {
    Skill skill = skills[num];
    game.audioPlayer.Play(AudioPlayer.SE.SkillAppear, 2);
    game.tapjoyAgent.TrackEvent("インゲーム", "スキル", skill.tapjoyCodes[num]);
    SpineInstance effect = null;
    switch (skill.type)
    {
      case Skill.Types.ExtraStrength:
        // Adds the skill's initial value plus its per-level gain for each level above 1. For
        // example, initial 2, gain 1 and level 3 add 4. SkillEnded subtracts the same amount.
        this.player.IncreaseLevel(game.skillsLoader.GetInitialValue((int)skill.type) + game.skillsLoader.GetLevelUpValue((int)skill.type) * (skill.level - 1));
        effect = new SpineInstance(Cam.X, Cam.Y + 455f, 0f, 0f, "scutin_lvup", "scutin_lvup", false, string.Empty);
        this.spineInstances.Add(effect);
        PlaySkillSound(AudioPlayer.SE.SkillExtraStrength);
        break;
      case Skill.Types.TimeFreeze:
        // The freeze overlay starts transparent and fades in through Update. It is appended as
        // backgrounds[1], which SkillEnded removes by that index.
        Instance freeze = new Instance(backgrounds[0].X, backgrounds[0].Y);
        Image.Set(freeze, game.resourceLoader.GetSprite(ResourceLoader.STAGE_BACKGROUND_TIME[this.bgNum]));
        Image.SetScale(freeze, 2f);
        Image.SetAlpha(freeze, 0f);
        Position.SetDepth(freeze, backgrounds[0].depth - 2);
        backgrounds.Add(freeze);
        this.timeFrozen = true;
        PauseBasic(true);
        effect = new SpineInstance(Cam.X, Cam.Y + 455f, 0f, 0f, "scutin_timestop", "scutin_timestop", false, string.Empty);
        this.spineInstances.Add(effect);
        game.audioPlayer.PauseMusic();
        PlaySkillSound(AudioPlayer.SE.SkillTimeFreeze);
        break;
      case Skill.Types.Telekinesis:
        this.player.UseTelekinesis(skill.level);
        effect = new SpineInstance(Cam.X, Cam.Y + 455f, 0f, 0f, "scutin_magnet", "scutin_magnet", false, string.Empty);
        this.spineInstances.Add(effect);
        PlaySkillSound(AudioPlayer.SE.SkillTelekinesis);
        break;
      case Skill.Types.Fever:
        this.feverMode = 1;
        this.player.StartFever();
        effect = new SpineInstance(Cam.X, Cam.Y + 455f, 0f, 0f, "scutin_fever", "scutin_fever", false, string.Empty);
        this.spineInstances.Add(effect);
        // Fever mutes the main music and plays the fever track on channel 1, which SkillEnded
        // stops.
        game.audioPlayer.SetMusicVolume(0f);
        game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_FEVER), false, 1);
        break;
    }
    // effect stays null for any type that has no case above.
    skill.Use(effect);
  }

  void PlaySkillSound(AudioPlayer.SE se)
  {
    // Cancels any sound still pending from an earlier skill, so only the latest one plays, 1 s
    // after use.
    if (this.skillSoundTween != null)
    {
      Utils.StopCoroutines(skillSoundTween);
    }
    this.skillSoundTween = Utils.WaitUntilAction(1f, () =>
    {
      this.game.audioPlayer.Play(se);
    });
  }

  public void SkillEnded(Skill skill)
  {
    switch (skill.type)
    {
      case Skill.Types.ExtraStrength:
        // Removes the levels that UseSkill added.
        this.player.IncreaseLevel(-(game.skillsLoader.GetInitialValue((int)skill.type) + game.skillsLoader.GetLevelUpValue((int)skill.type) * (skill.level - 1)));
        break;
      case Skill.Types.TimeFreeze:
        // Removes the freeze overlay added in UseSkill. Frozen haniwa then resume flying and
        // paused animations continue.
        backgrounds[1].Destroy();
        backgrounds.RemoveAt(1);
        this.timeFrozen = false;
        foreach (StageObject o in instances)
        {
          if (o is FlyingHaniwa)
          {
            var haniwa = (FlyingHaniwa)o;
            haniwa.StartFlying();
          }
        }
        PauseBasic(false);
        game.audioPlayer.ResumeMusic();
        break;
      case Skill.Types.Telekinesis:
        this.player.UseTelekinesis(0);
        break;
      case Skill.Types.Fever:
        this.feverMode = 0;
        // Clears haniwa from the blocks that BlockAddFever marked. It then ends fever on any live
        // block that still holds a haniwa, before restoring the music.
        foreach (var block in feverBlocks)
        {
          if (block != null)
          {
            block.RemoveHaniwa();
          }
        }
        feverBlocks.Clear();
        foreach (GridRow gridRow in this.gridRows)
        {
          for (int i = 0; i < GRIDWIDTH; i++)
          {
            GridCell c = gridRow.GetCell(i);
            if (c.gridObject is Block)
            {
              var block = (Block)c.gridObject;
              if (block.HoldsHaniwa())
              {
                block.EndFever();
              }
            }
          }
        }
        game.audioPlayer.StopMusic(1);
        game.audioPlayer.SetMusicVolume(1f);
        break;
    }
  }

  public void StartFever()
  {
    // Marks fever on a random share of blocks across all columns, from the player's row through
    // the 5 rows below it.
    this.feverMode = 2;
    int playerRow = this.player.GetCell().row;
    for (int i = 0; i < GRIDWIDTH; i++)
    {
      for (int j = playerRow; j < playerRow + 6; j++)
      {
        this.BlockAddFever(i, j);
      }
    }
  }

  void BlockAddFever(int col, int row)
  {
    var cell = GetCell(col, row);
    // Marks a block with a Skill.FEVER_CHANCE percent chance and skips blocks that already hold a
    // haniwa. Each marked block is listed so that SkillEnded can clear it.
    if (cell.gridObject != null && cell.gridObject is Block &&
        UnityEngine.Random.Range(0, 100f) < Skill.FEVER_CHANCE)
    {
      var block = (Block)cell.gridObject;
      if (!block.HoldsHaniwa())
      {
        block.StartFever();
        this.feverBlocks.Add(block);
      }
    }
  }

  /// <summary>
  /// Used by time freeze: spine animations, flying haniwa and the countdown stop, while the rest of
  /// Update keeps running.
  /// </summary>
  public void PauseBasic(bool paused)
  {
    foreach (SpineInstance spine in spineInstances)
    {
      spine.Pause(paused);
    }
    foreach (StageObject o in instances)
    {
      if (o is FlyingHaniwa)
      {
        FlyingHaniwa haniwa = (FlyingHaniwa)o;
        haniwa.Pause(paused);
      }
    }
    if (this.countDown != null)
    {
      this.countDown.Pause(paused);
    }
  }

  public override void Pause(bool paused)
  {
    if (paused)
    {
      // Music is paused after a real-time delay, because scaled time stops once timeScale is 0.
      Utils.WaitUntilActionInRealtime(0.01f, () =>
      {
        game.audioPlayer.PauseMusic();
        game.audioPlayer.PauseMusic(1);
      });
      Time.timeScale = 0f;
    }
    else
    {
      Time.timeScale = 1f;
      // Main music stays paused if time freeze had already paused it, while channel 1 always
      // resumes.
      if (!this.timeFrozen)
      {
        game.audioPlayer.ResumeMusic();
      }
      game.audioPlayer.ResumeMusic(1);
    }
  }

  public void Quit()
  {
    // Play counters are saved only for areas other than 0, the tutorial area.
    if (this.area > 0)
    {
      this.game.VideoBonusPlayCount++;
      this.game.saveDataManager.saveData.plays++;
      this.game.saveDataManager.saveData.areaPlays++;
      this.game.saveDataManager.saveData.todaysPlays++;
      game.saveDataManager.Save();
      game.tapjoyAgent.TrackEvent("インゲーム", "プレイ回数", this.game.saveDataManager.saveData.plays);
      game.tapjoyAgent.SetCohortArea(this.area);
      game.tapjoyAgent.SetCohortTodaysPlays();
      game.tapjoyAgent.SetUserLevel();
    }
    game.audioPlayer.StopMusic();
  }

  public void EndTutorial()
  {
    this.tutorial = false;
    game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_INGAME));
  }

  public override void Destroy()
  {
    // Destroys the rows through RemoveGridRow until none remain.
    while (gridRows.Count > 0)
    {
      RemoveGridRow();
    }
    player.Destroy();
    this.groundHole.Destroy();
    for (int i = instances.Count - 1; i >= 0; i--)
    {
      instances[i].Destroy();
    }
    instances.Clear();
    for (int i = spineInstances.Count - 1; i >= 0; i--)
    {
      spineInstances[i].Destroy();
    }
    spineInstances.Clear();
    if (this.countDown != null)
    {
      this.countDown.Destroy();
    }
    foreach (var b in this.backgrounds)
    {
      b.Destroy();
    }
    this.backgrounds.Clear();
    if (bgFading != null)
    {
      bgFading.Destroy();
    }
    // Stops pending delayed actions so that they do not run after teardown.
    if (this.startTween != null)
    {
      startTween = Utils.StopCoroutines(startTween);
    }
    if (this.skillSoundTween != null)
    {
      skillSoundTween = Utils.StopCoroutines(skillSoundTween);
    }
    feverBlocks.Clear();
  }
  
}
