/*
 * Checks the daily roulette, its one-more spin, the prize for each stop angle and the timed video
 * bonus by running the game on prepared saves, mostly with a TimeServer answering the time
 * request. Save fixes the wheel's start angle with a slow speed so the prize is known in advance.
 * VideoBonusDue stamps today's new-day check and sets the last bonus a given number of minutes
 * back, both on the save's own clock of UtcNow plus UtcOffset. The TimeServer is disposed by using
 * once its runs end, and saves are read back afterward with SaveFile.Read.
 */
using System;
using System.Linq;
using Xunit;

public class RouletteTests {
	/// <summary>
	/// Screen positions of the result's OK and one-more buttons and of the title's video bubble,
	/// which is where the movie_hukidashi sprite is drawn.
	/// </summary>
	const string OK = "tap 225 387";
	const string ONE_MORE_SPIN = "tap 525 387";
	const string VIDEO_BUBBLE = "tap 161 865";

	/// <summary>A save of a player who knows the roulette and the video bonus; the wheel, when it
	/// opens, starts from the angle given with a slow spin, so it stops where it starts.</summary>
	static string Save(float angle, Action<SaveDataManager.SaveData> more = null) {
		return SaveFile.Made(d => {
			SaveFile.AllTutorialsDone(d);
			d.rouletteAngle = angle;
			d.rouletteSpeed = 0.15f;
			if (more != null) more(d);
		});
	}

	/// <summary>
	/// Returns an action, so tests can run it inside their own Save lambda together with further
	/// changes.
	/// </summary>
	static Action<SaveDataManager.SaveData> VideoBonusDue(int minutesAgo) {
		return d => {
			d.lastNewDayCheck = DateTime.UtcNow.Add(d.UtcOffset);
			d.videoBonus.playCount = 3;
			d.videoBonus.lastBonusTime = DateTime.UtcNow.Add(d.UtcOffset).AddMinutes(-minutesAgo);
		};
	}

	[Fact]
	public void DailyRouletteGrantsItsPrizeAndClosesToTheTitleWithBadges() {
		string folder = Save(100);
		string output;
		using (TimeServer server = new TimeServer()) {
			// Waits for the wheel to stop, dumps the prize, then OK closes to the title.
			output = Boot.Run(folder, "wait 13;screen;" + OK + ";wait 4;screen", server.Url);
		}
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Daily bonus\"", screens[0]);
		Assert.Contains("text \"Party Popper\" at (375, 779)", screens[0]);
		Assert.Contains("sprite Images/UI/title_board", screens[1]);
		// The active item's icon shows on the title; the pattern accepts any spot in the 700s by
		// 1200s.
		Assert.Matches("sprite Images/Roulette/r_icon_cracker at \\(7\\d\\d, 12\\d\\d\\)", screens[1]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.False(saved.rouletteReady);
		// Angle 100 stops on the MovieBonusMultiplyer segment, the only item then active, and the
		// daily roulette is used up.
		Assert.Equal(new[] { RouletteItem.Types.MovieBonusMultiplyer }, saved.activeRouletteItems);
	}

	[Fact]
	public void OneMoreSpinPlaysAVideoThenSpinsAgain() {
		string folder = Save(100);
		string output;
		using (TimeServer server = new TimeServer()) {
			// The one-more tap plays a video ad, then the wheel spins again; the second result
			// offers only an OK at (375, 387).
			output = Boot.Run(folder, "wait 13;" + ONE_MORE_SPIN + ";wait 24;screen;tap 375 387;wait 4;screen", server.Url);
		}
		string[] screens = output.Split("--\n");

		Assert.Contains("VAMP: playing video ad", output);
		Assert.Contains("sprite Images/UI/HaniwaCutIn/c_btn_ok at (375, 387)", screens[0]);
		Assert.DoesNotContain("r_btn_onemore", screens[0]);
		Assert.Contains("sprite Images/UI/title_board", screens[1]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		// The second prize is a new item, or coins when it lands on coins or the item it has.
		Assert.Equal(2, saved.activeRouletteItems.Count + (saved.coins > 0 ? 1 : 0));
		// That ad counts as one video view overall and one for today.
		Assert.Equal(1, saved.videoViews);
		Assert.Equal(1, saved.todaysVideoViews);
	}

	[Fact]
	public void StoppedAngleGivesItsSegmentAndAnItemAlreadyActiveGivesCoins() {
		// Each angle runs on a fresh save with rouletteReady set, so the wheel opens at start; the
		// first four land on item segments, 280 on 100 coins and no item.
		int[] angles = { 40, 160, 220, 340, 280 };
		RouletteItem.Types[] items = { RouletteItem.Types.AutomaticDigFaster, RouletteItem.Types.SkipMovie, RouletteItem.Types.HalfCoolDownTime, RouletteItem.Types.HalfMovieBonusWaitTime };
		for (int i = 0; i < angles.Length; i++) {
			string folder = Save(angles[i], d => d.rouletteReady = true);
			Boot.Run(folder, "wait 12");
			SaveDataManager.SaveData saved = SaveFile.Read(folder);
			if (i < items.Length) {
				Assert.Equal(new[] { items[i] }, saved.activeRouletteItems);
			} else {
				Assert.Empty(saved.activeRouletteItems);
				Assert.Equal(100, saved.coins);
			}
		}

		// SkipMovie is already active, so landing on its segment at 160 pays 100 coins instead.
		string active = Save(160, d => { d.rouletteReady = true; d.activeRouletteItems.Add(RouletteItem.Types.SkipMovie); });
		Assert.Contains("Coin reward: 100", Boot.Run(active, "wait 12"));
		Assert.Equal(100, SaveFile.Read(active).coins);
	}

	[Fact]
	public void VideoBonusPaysAfterTheVideoAndIgnoringItThreeTimesResetsIt() {
		// Three due saves differ only in earlier ignores: none, one and two.
		string folder = Save(0, VideoBonusDue(31));
		string ignored = Save(0, d => { VideoBonusDue(31)(d); d.videoBonus.ignored = 1; });
		string thirdTime = Save(0, d => { VideoBonusDue(31)(d); d.videoBonus.ignored = 2; });
		string output;
		using (TimeServer server = new TimeServer()) {
			// The first run taps the bubble and watches the video; the other two tap (375, 197)
			// instead and run on for 50.
			output = Boot.Run(folder, "wait 8;screen;" + VIDEO_BUBBLE + ";wait 8;screen", server.Url);
			Boot.Run(ignored, "wait 8;tap 375 197;wait 50", server.Url);
			Boot.Run(thirdTime, "wait 8;tap 375 197;wait 50", server.Url);
		}
		string[] screens = output.Split("--\n");

		Assert.Contains("sprite Images/Title/movie_hukidashi at (161, 865)", screens[0]);
		Assert.Contains("VAMP: playing video ad", screens[1]);
		Assert.Contains("text \"200\" at (255, 1032)", screens[1]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		// The bonus paid 200, then playCount went back to 0 and lastBonusTime was restamped within
		// the last two minutes.
		Assert.Equal(200, saved.coins);
		Assert.Equal(0, saved.videoBonus.playCount);
		Assert.True(DateTime.UtcNow.Add(saved.UtcOffset) - saved.videoBonus.lastBonusTime < TimeSpan.FromMinutes(2));

		// One more ignore raises the count to 2; the third ignore resets it to 0 and sets
		// playCount to 1.
		Assert.Equal(2, SaveFile.Read(ignored).videoBonus.ignored);
		SaveDataManager.SaveData reset = SaveFile.Read(thirdTime);
		Assert.Equal(0, reset.videoBonus.ignored);
		Assert.Equal(1, reset.videoBonus.playCount);
	}

	[Fact]
	public void ItemsDoubleTheVideoRewardAndHalveTheWait() {
		// 31 minutes are enough without items, 16 only with HalfMovieBonusWaitTime;
		// MovieBonusMultiplyer doubles 200 to 400.
		string doubled = Save(0, d => { VideoBonusDue(31)(d); d.activeRouletteItems.Add(RouletteItem.Types.MovieBonusMultiplyer); });
		string halved = Save(0, d => { VideoBonusDue(16)(d); d.activeRouletteItems.Add(RouletteItem.Types.HalfMovieBonusWaitTime); });
		string notYet = Save(0, VideoBonusDue(16));
		using (TimeServer server = new TimeServer()) {
			Boot.Run(doubled, "wait 8;" + VIDEO_BUBBLE + ";wait 8", server.Url);
			Assert.Contains("NEW VIDEO BONUS!!", Boot.Run(halved, "wait 8", server.Url));
			Assert.DoesNotContain("NEW VIDEO BONUS!!", Boot.Run(notYet, "wait 8", server.Url));
		}
		Assert.Equal(400, SaveFile.Read(doubled).coins);
	}

	[Fact]
	public void VideoBonusAndRouletteTutorialsAreSaved() {
		string folder = SaveFile.Made(d => {
			SaveFile.AllTutorialsDone(d);
			// Drops VideoBonus and every scene with a higher enum value, so both tutorials are
			// pending.
			d.tutorialsCompleted.RemoveAll(t => t >= (int)Tutorial.Scenes.VideoBonus);
			d.plays = 6;
		});
		// Three taps step through the video bonus messages; the second boot of the same folder
		// then shows the roulette tutorial, so each must have been saved.
		Boot.Run(folder, "wait 6;tap 375 667;wait 3;tap 375 667;wait 3;tap 375 667;wait 3");
		Assert.Contains((int)Tutorial.Scenes.VideoBonus2, SaveFile.Read(folder).tutorialsCompleted);
		Boot.Run(folder, "wait 6;tap 375 667;wait 3;tap 375 667;wait 3");
		Assert.Contains((int)Tutorial.Scenes.Roulette, SaveFile.Read(folder).tutorialsCompleted);
	}
}

[Collection("live game")]
public class VideoErrorTests {
	[Fact]
	public void WithoutAVideoInTimeOneMoreSpinShowsTheErrorPopupUntilOk() {
		Game game = LiveGame.game;
		// Marks tutorials done and clears collected haniwa on the shared save so no tutorial or
		// cut-in covers the title.
		SaveFile.AllTutorialsDone(game.saveDataManager.saveData);
		game.saveDataManager.saveData.haniwaCollected.Clear();
		// A static flag, reset in finally so later tests get videos again.
		VAMPUnitySDK.NoFillForTest = true;
		try {
			Title title = (Title)game.GoToRoom(new Title(game, false));
			LiveGame.Run(3);
			title.StartRoulette(false);
			LiveGame.Run(1);
			title.SpinRouletteOnceMore();
			// No popup after 29 more, one after 31: the wait for a video gives up in between, and
			// OK at (375, 607) closes it.
			LiveGame.Run(29);
			Assert.Null(game.ui.sub);
			LiveGame.Run(2);
			Assert.IsType<UIErrorPopup>(game.ui.sub);

			LiveGame.Tap(375, 607);
			LiveGame.Run(1);
			Assert.Null(game.ui.sub);
		} finally {
			VAMPUnitySDK.NoFillForTest = false;
		}
	}

	[Fact]
	public void AVideoBonusClosedBeforeItsEndPaysNothingAndItsButtonTakesTapsAgain() {
		Game game = LiveGame.game;
		SaveFile.AllTutorialsDone(game.saveDataManager.saveData);
		game.saveDataManager.saveData.haniwaCollected.Clear();
		// Steps through at most nine pending tutorial messages so none of them takes the taps.
		for (int i = 0; i < 9 && game.tutorial.HasStarted(); i++) game.tutorial.NextMessage();
		Title title = (Title)game.GoToRoom(new Title(game, false));
		LiveGame.Run(3);
		title.AddBonusHaniwa(null);
		LiveGame.Run(3);
		long coins = game.Coins;
		// The video closes before its end: no coins are paid, and the later tap shows the bubble
		// still works and pays.
		VAMPUnitySDK.ClosedEarlyForTest = true;
		try {
			LiveGame.Tap(161, 865);
			LiveGame.Run(5);
			Assert.Equal(coins, game.Coins);
		} finally {
			VAMPUnitySDK.ClosedEarlyForTest = false;
		}

		LiveGame.Tap(161, 865);
		LiveGame.Run(5);
		Assert.True(game.Coins > coins);
	}
}
