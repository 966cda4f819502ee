/*
 * Runs the bonus-coin sequence as a per-frame state machine driven by Update. The constructor
 * fixes the reward and starts the haniwa hop. When that first bounce settles, a tappable button
 * appears, and a tap hides the ad, shows a spinner and polls game.main.vamp for a video. As the
 * VampListener, DidComplete removes the button, and DidClose either re-arms it or, after a short
 * wait, calls Finish, which drops the haniwa back so its next landing pops the coin bubble and
 * records the reward. Which stage runs each frame depends on the finishing flag and on whether
 * button and coinBubble are null; the stages share tweenTime and buttonScale.
 */
using Logic;
using UnityEngine;

public class CoinStack : VampListener {
  public int reward;

  private Game game;
  private Title title;
  private SpineInstance anim;
  private TitleHaniwa haniwa;
  private int t;
  private int videoWaitCount;
  private float haniwaOrigY;
  private float haniwaY;
  private float haniwaVY;
  private float gravity;
  private float buttonScale;
  private float tweenTime;
  private bool buttonEnabled;
  private bool finishing;
  private bool showVideo;
  private Coroutine waitTween;
  private Instance button;
  private Instance buttonFlashing;
  private Instance coinBubble;
  private Instance coinBubbleKiraKira;
  private Instance coin;
  private UITextPro text;
  private LoadingSpinner spinner;

  public CoinStack(Game game, Title title, TitleHaniwa haniwa) {
    this.game = game;
    this.title = title;
    this.haniwa = haniwa;

    // Starts loading a video early so one may be ready by the time the button is tapped; Update
    // polls Ready() again later.
    if (!game.main.vamp.Ready()) {
      game.main.vamp.Load();
    }

    reward = game.GetCoinReward(game.overallSettingsLoader.settings.coinRewardMovie);
    // With the MovieBonusMultiplyer roulette item active the reward doubles, rounded up, so 150
    // becomes 300.
    if (game.saveDataManager.RouletteItemIsActive(RouletteItem.Types.MovieBonusMultiplyer)) {
      reward = Mathf.CeilToInt(reward * 2f);
    }

    // Remembers the resting height; Finish drops the haniwa back to it.
    haniwaOrigY = haniwa.Y;
    anim = new SpineInstance(haniwa.X, haniwa.Y - 75, 0, 0, "movie", "movie");
    anim.SetDepth(7.6f);
    waitTween = null;
    game.audioPlayer.PlayPanned(AudioPlayer.SE.HaniwaGetCoinS, -0.5f);
    button = null;
    buttonFlashing = null;
    buttonScale = 0.1f;
    tweenTime = 0;
    buttonEnabled = true;
    coinBubble = null;
    coinBubbleKiraKira = null;
    coin = null;
    text = null;
    spinner = null;

    showVideo = false;
    videoWaitCount = 0;
  }

  public void Update() {
    t++;
    // For frames 1 to 19 the haniwa climbs 8 units a frame, 152 in all; at frame 20 it dips 4 and
    // starts a bounce whose floor is that spot.
    if (t < 20) {
      haniwa.Move(0, 8);
    } else if (t == 20) {
      haniwa.Move(0, -4);
      haniwaY = haniwa.Y;
      haniwaVY = 6;
      gravity = 2;
    }

    // The bounce runs while gravity is nonzero: each landing below haniwaY snaps to the floor and
    // rebounds at a quarter of the speed. From the starting vy of 6 the haniwa rises 12 and lands
    // with vy -10, rebounding at 2.5. On the next landing the rebound of 0.875 is under 2, so the
    // bounce ends.
    if (gravity != 0) {
      haniwa.Move(0, haniwaVY);
      haniwaVY -= gravity;
      if (haniwa.Y < haniwaY) {
        haniwa.Move(0, haniwaY - haniwa.Y);
        haniwaVY *= -0.25f;
        if (haniwaVY < 2) {
          gravity = 0;
          // Both hops end here when they settle: after Finish this shows the reward bubble and
          // credits the coins, and on the first hop it shows the tap button.
          if (finishing) {
            coinBubble = new Instance(haniwa.X + 170, haniwa.Y + 100);
            Image.Set(coinBubble, game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_BUBBLE));
            // The bubble reuses buttonScale and tweenTime, so both restart here for its grow-in.
            buttonScale = 0.1f;
            Image.SetScale(coinBubble, buttonScale);
            coinBubbleKiraKira = new Instance(coinBubble.X, coinBubble.Y + 12);
            Image.Set(coinBubbleKiraKira, game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_KIRAKIRA_1), game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_KIRAKIRA_2));
            coinBubbleKiraKira.imageSpeed = 0.1f;
            Image.SetScale(coinBubbleKiraKira, buttonScale);
            tweenTime = 0;
            game.ui.SetActive(true);

            // The reward is saved here, when the closing hop lands, not when the video callback
            // fires.
            game.saveDataManager.SawVideoBonus(reward);
            game.saveDataManager.Save();
            game.tapjoyAgent.TrackEvent("メインメニュー", "ボーナス表示", "コイン獲得", value: reward);
            title.AddBadges();
          } else {
            // The button starts at the constructor's scale of 0.1 so its grow-in begins small; the
            // flashing overlay sits in front at depth -1 and starts invisible.
            button = new Instance(haniwa.X, haniwa.Y + 150);
            Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_BUTTON));
            Image.SetScale(button, buttonScale);
            buttonFlashing = new Instance(button.X, button.Y);
            Image.Set(buttonFlashing, game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_BUTTON_FLASHING));
            Image.SetScale(buttonFlashing, buttonScale);
            Image.SetAlpha(buttonFlashing, 0);
            Position.SetDepth(buttonFlashing, -1);

            // Kept in waitTween so Destroy can cancel the pending unpause.
            waitTween = Utils.WaitUntilAction(1, () => {
              haniwa.Pause(false);
            });
          }
        }
      }
    }

    if (spinner != null) {
      spinner.Update();
    }

    if (button != null) {
      // The grow-in and the flashing both run off tweenTime: the overlay's alpha swings between 0
      // and 1 with Mathf.Sin, and it is hidden while the mouse is held.
      tweenTime += 0.2f;
      buttonScale = Utils.Berp(0, 1, tweenTime);
      Image.SetScale(button, buttonScale);
      Image.SetScale(buttonFlashing, buttonScale);
      // Taps are ignored while the button is disabled (by Hide, or while a video is in progress)
      // or while a sub UI such as the error popup is open.
      if (buttonEnabled && game.ui.sub == null) {
        Image.SetAlpha(buttonFlashing, 0.5f + Mathf.Sin(tweenTime) * 0.5f);
        if (Input.GetMouseButton(0)) {
          Image.SetAlpha(buttonFlashing, 0);
        }

        if (Input.GetMouseButtonDown(0)) {
          if (MouseInRect()) {
            Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_BUTTON_PRESSING));
            game.audioPlayer.Play(AudioPlayer.SE.Tap);
          }
        } else if (Input.GetMouseButtonUp(0)) {
          Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.COINSTACK_BUTTON));
          if (MouseInRect()) {
            if (game.ui.IsActive()) {
              if (!game.tutorial.HasStarted()) {
                // Disabling the button and the UI keeps repeated taps from starting a second
                // request until DidClose or the timeout turns them back on.
                buttonEnabled = false;
                Image.SetAlpha(buttonFlashing, 0);
                game.ui.SetActive(false);
                spinner = new LoadingSpinner(game);
                title.HideAd();
                Utils.WaitUntilAction(1, () => {
                  videoWaitCount = 0;
                  // With the SkipMovie roulette item the callbacks run directly, in the order the
                  // listener would get them, so the reward goes through without a video.
                  if (game.saveDataManager.RouletteItemIsActive(RouletteItem.Types.SkipMovie)) {
                    StopSpinner();
                    DidComplete();
                    DidClose();
                  } else {
                    showVideo = true;
                  }
                });
              }
            }
          }
        }
      }
    }

    if (coinBubble != null) {
      tweenTime += 0.2f;
      // The bubble shows for about 80 frames (tweenTime climbs by 0.2 each frame up to 16), then
      // shrinks and removes itself.
      if (tweenTime > 16) {
        if (coin != null) {
          coin.Destroy();
        }

        if (text != null) {
          text.Destroy();
        }
        // Once shrinking starts the scale halves each frame, so from 1 it falls under 0.1 on the
        // fourth frame.
        buttonScale = Mathf.Lerp(buttonScale, 0, 0.5f);
        if (buttonScale < 0.1f) {
          coinBubble.Destroy();
          coinBubbleKiraKira.Destroy();
          coinBubble = null;
          coinBubbleKiraKira = null;
          // Returning here skips the video polling below for this frame.
          return;
        }
      } else {
        buttonScale = Utils.Berp(0, 1, tweenTime);
      }
      Image.SetScale(coinBubble, buttonScale);
      Image.SetScale(coinBubbleKiraKira, buttonScale);
      // The amount and coin icon appear once the bubble is almost full size; text then stays
      // non-null, so this runs once.
      if (buttonScale > 0.9f && text == null) {
        text = new UITextPro(game.ui, coinBubble.X + 16, coinBubble.Y + 6, "", "" + string.Format("{0:n0}", reward), -1);
        text.SetColor(Color.black);
        text.SetDepth(-1);

        // The coin sits left of the number by half the text width plus 16, so longer amounts push
        // it further out.
        coin = new Instance(coinBubble.X - text.GetWidth() / 2 - 16, coinBubble.Y + 6);
        Image.Set(coin, game.resourceLoader.GetSprite(ResourceLoader.COIN[7]));
        Image.SetScale(coin, 0.8f);
        Position.SetDepth(coin, -1);
      }
      coinBubbleKiraKira.Update();
    }

    if (showVideo) {
      // Polled every frame until a video is ready. Show(this) makes this object receive
      // DidComplete and DidClose, and only a true result stops the spinner and the polling.
      if (game.main.vamp.Ready()) {
        if (game.main.vamp.Show(this)) {
          game.tapjoyAgent.TrackEvent("広告マネタイズ", "動画広告", "ボーナス", value: 1);
          game.tapjoyAgent.SetCohortVideoViews();
          game.tapjoyAgent.SetCohortTodaysVideoViews();
          StopSpinner();
          showVideo = false;
        }
      } else {
        // Counts frames spent waiting; the count was reset to 0 when the flow started.
        videoWaitCount++;
        // After 900 frames, roughly 30 s at 30 updates a second, with no video ready, the flow
        // gives up and shows the error popup.
        if (videoWaitCount > 900) {
          StopSpinner();
          showVideo = false;
          buttonEnabled = true;
          game.ui.SetActive(true);
          // Opens the popup only if no other sub UI is already shown.
          if (game.ui.sub == null) {
            game.ui.CreateSubUI("error");
            game.ui.sub.Load("ui_popup");
          }
        }
      }
    }
  }

  private bool MouseInRect() {
    // A 224 by 150 box centred on the button, tested against the pointer in UI coordinates from
    // game.ui.
    Rect rect = new Rect(button.X - 112, button.Y - 75, 224, 150);
    return rect.Contains(new Vector2(game.ui.GetMouseX(Input.mousePosition.x), game.ui.GetMouseY(Input.mousePosition.y)));
  }

  /// <summary>
  /// Called from DidClose once the button has been removed. It plays the second animation and drops
  /// the haniwa from its raised spot back to the height saved in the constructor, with an upward
  /// kick of 3; finishing makes that landing show the bubble.
  /// </summary>
  public void Finish() {
    anim.Play("movie2");
    haniwaY = haniwaOrigY;
    haniwaVY = 3;
    gravity = 2;
    game.audioPlayer.PlayPanned(AudioPlayer.SE.HaniwaGetCoinL, -0.5f);
    finishing = true;
    title.ShowAd();
  }

  /// <summary>
  /// Assumes a spinner exists; every caller runs after the tap has created one.
  /// </summary>
  private void StopSpinner() {
    spinner.Destroy();
    spinner = null;
  }

  /// <summary>
  /// Removing the button is how DidClose tells a finished video from one closed early.
  /// </summary>
  public override void DidComplete() {
    button.Destroy();
    button = null;
    buttonFlashing.Destroy();
    buttonFlashing = null;
  }

  public override void DidClose() {
    // Closed before the video completed (DidComplete removes the button): no reward, and the
    // button takes taps again, with the next video loading.
    if (button != null) {
      game.main.vamp.Load();
      buttonEnabled = true;
      game.ui.SetActive(true);
      title.ShowAd();
      return;
    }
    // After the wait, Finish starts the closing hop that leads to the reward.
    Utils.WaitUntilAction(1, () => {
      Finish();
    });
  }

  /// <summary>
  /// Only blocks taps; everything else keeps animating.
  /// </summary>
  public void Hide() {
    buttonEnabled = false;
  }

  /// <summary>
  /// Releases whichever visual objects exist and cancels the pending unpause held in waitTween.
  /// </summary>
  public void Destroy() {
    anim.Destroy();
    if (button != null) {
      button.Destroy();
    }
    if (buttonFlashing != null) {
      buttonFlashing.Destroy();
    }
    if (coinBubble != null) {
      coinBubble.Destroy();
    }
    if (coinBubbleKiraKira != null) {
      coinBubbleKiraKira.Destroy();
    }
    if (coin != null) {
      coin.Destroy();
    }
    if (text != null) {
      text.Destroy();
    }
    if (waitTween != null) {
      waitTween = Utils.StopCoroutines(waitTween);
    }
    if (spinner != null) {
      spinner.Destroy();
    }
  }
}
