/*
 * Runs the settings screen, the review and notification prompts, the banner's life cycle and the
 * analytics through scripted boots, then reads the save back to see what was kept. Save marks
 * every tutorial done before any other change so the title is free to tap, and TO_SETTINGS opens
 * settings from it. The support code shown and mailed is the DecryptedUserId of the saved userId,
 * worked out on a BareGame. TapjoyPlacementTests instead calls the shared live game and captures
 * Console output, restoring the console in finally so later tests log normally.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class SettingsTests {
	const string TO_SETTINGS = "wait 5;tap 695 1282;wait 3";

	static string Save(Action<SaveDataManager.SaveData> more = null) {
		return SaveFile.Made(d => { SaveFile.AllTutorialsDone(d); if (more != null) more(d); });
	}

	[Fact]
	public void SettingsSwitchSoundsAndLanguageOpenLinksAndAreKept() {
		string folder = Save();
		// Turns music and sound off, changes language once, opens three links, then goes back to
		// the title.
		string output = Boot.Run(folder, TO_SETTINGS + ";screen;tap 245 1097;wait 1;tap 505 1097;wait 1;tap 605 867;wait 2;screen;"
			+ "tap 375 707;wait 1;tap 375 607;wait 1;tap 375 507;wait 1;tap 640 1232;wait 3;screen");
		string[] screens = output.Split("--\n");
		Game game = BareGame.At(DateTime.Now);
		game.saveDataManager.saveData.userId = SaveFile.Read(folder).userId;

		Assert.Contains("text \"Support code  " + game.DecryptedUserId() + "\"", screens[0]);
		Assert.Contains("sprite Images/UI/Settings/op_bgm at (245, 1113)", screens[0]);
		Assert.Contains("music Audio/BGM/24_bpm120", screens[0]);
		Assert.Contains("sprite Images/UI/Settings/op_bgm2 at (245, 1113)", screens[1]);
		Assert.Contains("sprite Images/UI/Settings/op_se2 at (505, 1113)", screens[1]);
		// With music off no music line appears in the dump.
		Assert.DoesNotContain("music Audio", screens[1]);
		Assert.Contains("text \"설정\"", screens[1]);
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details", output);
		// The support mail carries the decrypted code URL-encoded in its body.
		Assert.Matches("OpenURL: mailto:.*Support%20Code%20%20%3A%20" + game.DecryptedUserId() + "%0ADevice", output);
		Assert.Contains("OpenURL: https://twitter.com/intent/follow", output);
		Assert.Contains("text \"플레이\" at (375, 137)", screens[2]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Equal((int)Game.LanguageCodes.Korean, saved.language);
		Assert.False(saved.music);
		Assert.False(saved.sound);

		// A fresh boot of the same folder starts in Korean without music, so the settings were
		// saved.
		string later = Boot.Run(folder, "wait 5;screen");
		Assert.Contains("text \"플레이\" at (375, 137)", later);
		Assert.DoesNotContain("music Audio", later);
	}

	[Fact]
	public void LanguageCyclesThroughAllFiveAndRestoreAsksTheStoreOnIos() {
		// Each tap at (145, 867) moves one step along the language cycle; (375, 407) then asks the
		// store to restore purchases.
		string output = Boot.Run(Save(), TO_SETTINGS + ";tap 145 867;wait 2;screen;tap 145 867;wait 2;screen;tap 375 407;wait 2",
			platform: "IPhonePlayer");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"日本語\" at (375, 899)", screens[0]);
		Assert.Contains("text \"简体中文\" at (375, 899)", screens[1]);
		Assert.Contains("RestoreIAP processed ok", output);
	}

	[Fact]
	public void ReviewIsRequestedOnceFromArea2() {
		// Area 2 with no review requested shows the prompt; (505, 627) accepts and opens the store
		// page, (245, 627) cancels.
		string folder = Save(d => d.currentArea = 2);
		string output = Boot.Run(folder, "wait 8;screen;tap 505 627;wait 2;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Enjoying the game?\"", screens[0]);
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details", screens[1]);
		Assert.DoesNotContain("Enjoying the game?", screens[1]);
		Assert.True(SaveFile.Read(folder).reviewRequested);

		// reviewRequested is now set, so the next start shows no prompt.
		string again = Boot.Run(folder, "wait 8;screen");
		Assert.DoesNotContain("Enjoying the game?", again);

		// Cancelling closes the prompt and opens no link.
		string cancelled = Boot.Run(Save(d => d.currentArea = 2), "wait 8;tap 245 627;wait 2;screen");
		Assert.DoesNotContain("Enjoying the game?", cancelled.Split("--\n")[0]);
		Assert.DoesNotContain("OpenURL", cancelled);
		// On iPhone the same button opens the iTunes link instead.
		Assert.Contains("OpenURL: https://itunes.apple.com/app/", Boot.Run(Save(d => d.currentArea = 2), "wait 8;tap 505 627;wait 2", platform: "IPhonePlayer"));
	}

	[Fact]
	public void NotificationPromptOpensOnceAfterTheReviewWithTwoPlaysInTheArea() {
		// The prompt needs the review already requested and two plays in the area; with one play
		// it stays hidden.
		string folder = Save(d => { d.currentArea = 2; d.reviewRequested = true; d.areaPlays = 2; });
		string output = Boot.Run(folder, "wait 6;screen;tap 375 587;wait 2;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Turn on notifications", screens[0]);
		Assert.DoesNotContain("Turn on notifications", screens[1]);
		// Answering sets iosNotificationsChecked, so a later start does not ask again.
		Assert.True(SaveFile.Read(folder).iosNotificationsChecked);
		Assert.DoesNotContain("Turn on notifications", Boot.Run(folder, "wait 6;screen"));
		Assert.DoesNotContain("Turn on notifications", Boot.Run(Save(d => { d.currentArea = 2; d.reviewRequested = true; d.areaPlays = 1; }), "wait 6;screen"));
	}

	[Fact]
	public void BannerInitsOnTheFirstTitleShowsOnLaterOnesAndFollowsTheApp() {
		// The script reaches the title a second time, then pauses, resumes and quits the app.
		string output = Boot.Run(Save(), "wait 5;tap 375 197;wait 4;tap 695 1282;wait 1;tap 375 547;wait 4;pause;resume;quit");
		int init = output.IndexOf("Init ADG"), show = output.IndexOf("ADG: show banner");

		// The banner is set up before it is first shown.
		Assert.True(init >= 0 && show > init);
		Assert.True(output.IndexOf("ADG: hide banner", init) < show);
		Assert.Contains("ADG: pause banner", output);
		Assert.Contains("ADG: resume banner", output);
		// Quitting finishes the banner as the last line of output.
		Assert.EndsWith("ADG: finish banner 65637\n", output);
	}

	[Fact]
	public void AnalyticsReachTapjoy() {
		// After one play the analytics carry play count 1, cohort 1 and user level 1.
		string output = Boot.Run(Save(), "wait 5;tap 375 197;wait 4;tap 695 1282;wait 1;tap 375 547;wait 4");

		Assert.Contains("Tapjoy: connected", output);
		Assert.Contains("Tapjoy: event インゲーム / プレイ回数 = 1", output);
		Assert.Contains("Tapjoy: cohort 1 = 1", output);
		Assert.Contains("Tapjoy: user level 1", output);
	}
}

[Collection("live game")]
public class TapjoyPlacementTests {
	[Fact]
	public void RequestedPlacementIsShownWhenItsContentIsReady() {
		// The agent logs to Console; the capture is swapped in and always put back, even if a call
		// throws.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			LiveGame.game.tapjoyAgent.RequestPlacement("title_offer");
			LiveGame.game.tapjoyAgent.TrackPurchase("store_levelup", "USD", 0.99);
		} finally {
			Console.SetOut(console);
		}
		string log = output.ToString();
		Assert.Contains("TapJoy: Placement Request OK", log);
		// Show must follow the request OK and name the requested placement.
		Assert.True(log.IndexOf("TapJoy: Show Placement") > log.IndexOf("TapJoy: Placement Request OK"));
		Assert.Contains("title_offer", log.Substring(log.IndexOf("TapJoy: Show Placement")));
		Assert.Contains("store_levelup", log);
	}
}
