/*
 * Tracks one skill through the Locked, Ready, InUse and Cooldown states. Init links the skill to
 * its button and restores its level and ready time from save data. Use starts the effect, saves
 * when the skill will next be ready and enters InUse. Update, called every frame, counts the use
 * time down in 30-frame ticks and hands control back to the stage through SkillEnded. SetState
 * keeps the button in step and, on entering Cooldown, shows the minutes left and flags the cut-in
 * and effect animations for removal.
 */
using UnityEngine;

public class Skill {
  /// <summary>
  /// Use ticks left at or below which the button's selector blinks.
  /// </summary>
  private const int BLINK_START = 3;
  public const float FEVER_CHANCE = 60f;

  public enum States {
    Locked, Ready, InUse, Cooldown
  }

  public enum Types {
    ExtraStrength, TimeFreeze, Telekinesis, Fever
  }

  public int level;
  public Types type;
  public UISkillButton button;
  /// <summary>
  /// One entry for each of the four Types values, in the enum's order.
  /// </summary>
  public string[] tapjoyCodes = new string[] { "強化", "時間停止", "ファンネル", "フィーバー" };

  private Game game;
  private Stage stage;
  private States state;
  private SpineInstance cutin;
  private SpineInstance spine;
  private int num;
  private int t;
  private int useTime;
  private int cooldownTime;
  private System.DateTime readyDateTime;

  public Skill(Game game, Stage stage, Types type) {
    this.game = game;
    this.stage = stage;
    this.type = type;

    num = 0;
    t = 0;
    useTime = 0;
    cooldownTime = 0;
    state = States.Locked;
    cutin = null;
    spine = null;
  }

  /// <summary>
  /// num indexes the per-skill arrays in save data and in skillsLoader; the button gets a back-link
  /// to this skill.
  /// </summary>
  public void Init(int num, UISkillButton button) {
    this.num = num;
    this.button = button;
    button.skill = this;
    level = game.saveDataManager.saveData.skillLevels[num];

    readyDateTime = game.saveDataManager.saveData.skillReadyDateTimes[num];
    // Level 0 leaves the skill Locked. Otherwise a ready time in the past means Ready and a future
    // one means Cooldown, but Fever with a past ready time stays Locked while offline.
    if (level > 0) {
      double deltaMillis = (readyDateTime - game.timeKeeper.Now).TotalMilliseconds;
      if (deltaMillis < 0) {
        if (type == Types.Fever && !game.server.online) {
          // skip
        } else {
          SetState(States.Ready);
        }
      } else {
        SetState(States.Cooldown);
      }
    }
  }

  public virtual void Use(SpineInstance cutin) {
    this.cutin = cutin;
    cutin.SetDepth(-10, false);
    cutin.pausable = false;

    useTime = game.skillsLoader.GetUseTime(num);
    // TimeFreeze and Fever gain the level-up value for each level above 1: a base of 10 with a
    // step of 2 gives 14 at level 3.
    if (type == Types.TimeFreeze || type == Types.Fever) {
      useTime += game.skillsLoader.GetLevelUpValue(num) * (level - 1);
    }

    // The loaded cooldown is multiplied by 60 and added as seconds, so 5 becomes 300, or 150 with
    // HalfCoolDownTime.
    int cooldown = game.skillsLoader.GetCoolDownTime(num) * 60;
    if (game.saveDataManager.RouletteItemIsActive(RouletteItem.Types.HalfCoolDownTime)) {
      cooldown /= 2;
    }
    // The ready time covers use plus cooldown and is saved at once, so Init restores Cooldown
    // after a restart.
    readyDateTime = game.timeKeeper.Now.AddSeconds(useTime + cooldown);
    game.saveDataManager.saveData.skillReadyDateTimes[num] = readyDateTime;
    game.saveDataManager.Save();

    SetState(States.InUse);

    switch (type) {
      case Types.ExtraStrength:
        // Created off screen at -1000, -1000 and placed on the player by Update; after 0.1 it
        // switches to the looping second animation.
        spine = new SpineInstance(-1000, -1000, 16, 0, "skill_lvup", "skill_lvup");
        spine.SetDepth(0.05f, false);
        spine.pausable = false;
        Logic.Utils.WaitUntilAction(0.1f, () => {
          spine.Play("skill_lvup2", true);
        });
        stage.spineInstances.Add(spine);
        break;

      case Types.Fever:
        // A looping overlay that Update keeps centred on the camera.
        spine = new SpineInstance(Logic.Cam.X, Logic.Cam.Y, 0, 0, "skill_fever", "skill_fever", true);
        spine.SetDepth(-9, false);
        spine.pausable = false;
        stage.spineInstances.Add(spine);
        break;
    }
  }

  public virtual void Update() {
    if (state == States.InUse) {
      if (button != null) {
        button.animation.Update();
      }
      
      // Requires Use to have run first: cutin, and spine for ExtraStrength and Fever, are read
      // here without null checks.
      cutin.SetPosition(Logic.Cam.X, Logic.Cam.Y + 455);
      switch (type) {
        case Types.ExtraStrength:
          spine.SetPosition(stage.player.GetX(), stage.player.GetY());
          break;

        case Types.Fever:
          spine.SetPosition(Logic.Cam.X, Logic.Cam.Y);
          break;
      }

      // In the last BLINK_START ticks the selector alpha swings between 0 and 1.
      if (useTime <= BLINK_START && button != null) {
        button.SetSelectorAlpha(0.5f + Mathf.Sin(t * 0.2f) * 0.5f);
      }
      // useTime drops by one every 30 frames. For Fever, stage.feverMode is set to 3 one tick
      // before the end; at 0 the skill enters Cooldown and the stage is told.
      t++;
      if (t >= 30) {
        t = 0;
        useTime--;
        if (useTime == 1 && type == Types.Fever) {
          stage.feverMode = 3;
        } else if (useTime == 0) {
          SetState(States.Cooldown);
          stage.SkillEnded(this);
        }
      }
    }
  }

  private void SetState(States state) {
    this.state = state;

    if (button != null) {
      button.SetState(state);
    }

    if (state == States.Cooldown) {
      if (button != null) {
        // Shows the remaining minutes, rounded and clamped to 1..999, so 125 s displays as 2.
        float seconds = (float)(readyDateTime - game.timeKeeper.Now).TotalSeconds;
        int minutes = Mathf.RoundToInt(Mathf.Clamp(seconds / 60f, 1, 999));
        button.UpdateTimeText(minutes);
      }

      // The effects are flagged through destroy rather than destroyed here.
      if (cutin != null) {
        cutin.destroy = true;
        cutin = null;
      }

      if (spine != null) {
        spine.destroy = true;
        spine = null;
      }
    }
  }
}
