/*
 * Plays stages through scripted boots: the intro tutorial on a fresh save, a full stage until its
 * clock runs out, pausing, and sideways moves at the screen edges. Dumps are split on the "--\n"
 * separator. "hold" takes a point and then a third number.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StageTests {
	const string TO_TITLE_TUTORIAL = "wait 3;tap 375 667;wait 1;tap 375 667;wait 4";
	const string PLAY = "tap 375 197";
	const string DIG = "375 500";

	/// <summary>
	/// The optional callback is checked for null, so Save() gives a save with only the tutorials
	/// done.
	/// </summary>
	static string Save(System.Action<SaveDataManager.SaveData> more = null) {
		return SaveFile.Made(d => { SaveFile.AllTutorialsDone(d); if (more != null) more(d); });
	}

	[Fact]
	public void IntroTutorialTeachesRightLeftAndDigThenGoesOnAsAStage() {
		string folder = Boot.NewSaveFolder();
		// Taps on the right, left and middle follow the tutorial prompts in that order. The two
		// digs reveal a haniwa silhouette, and the final hold goes on as a normal stage.
		string output = Boot.Run(folder, TO_TITLE_TUTORIAL + ";tap 375 667;wait 1;" + PLAY + ";wait 4;screen;"
			+ "tap 650 500;wait 2;screen;tap 100 500;wait 2;screen;tap " + DIG + ";wait 2;tap " + DIG + ";wait 2;screen;tap " + DIG + ";wait 2;"
			+ "hold " + DIG + " 10;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Tap the right side", screens[0]);
		// The tutorial's own shades stand at the screen's middle; Main's borders stay out of view.
		Assert.DoesNotMatch("sprite Images/black at \\(\\d+, (?!667\\))", screens[0]);
		Assert.Contains("text \"Tap the left side", screens[1]);
		Assert.Contains("text \"Tap the middle", screens[2]);
		Assert.Contains("text \"Something is inside", screens[3]);
		Assert.Contains("sprite Images/Haniwa/haniwa_silhouette_face at (375, ", screens[3]);
		Assert.Contains("sprite Images/UI/button_pause at (695, 1282)", screens[4]);
		// A depth of at least 1m with no leading zero shows that digging went on after the
		// tutorial ended.
		Assert.Matches("text \"[1-9][0-9]*m\" at \\(625, 1197\\)", screens[4]);
		Assert.Contains((int)Tutorial.Scenes.Intro, SaveFile.Read(folder).tutorialsCompleted);
	}

	[Fact]
	public void StageDigsForCoinsCountsDownAndTheTeacherBringsThePlayerBack() {
		string folder = Save();
		// The first hold digs for 6 and the second for 20, which ends the stage. The wait then
		// lets the teacher appear.
		string output = Boot.Run(folder, "wait 4;" + PLAY + ";wait 3;hold " + DIG + " 6;screen;hold " + DIG + " 20;screen;wait 12;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("skeleton Spine/enji/enji_SkeletonData", screens[0]);
		Assert.Matches("text \"[1-9][0-9]*m\" at \\(625, 1197\\)", screens[0]);
		Assert.Contains("skeleton Spine/end/end_SkeletonData end", screens[1]);
		Assert.Contains("sprite Images/Backgrounds/g_bg2_1shabby", screens[1]);
		Assert.Contains("skeleton Spine/teacher/teacher_SkeletonData taiki at (638, 362)", screens[2]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Equal(1, saved.plays);
		// Coins equal coinGetCount, so every coin in the save came from this one play.
		Assert.Equal(saved.coinGetCount, saved.coins);
		Assert.True(saved.blockCrushedCount > 0 && saved.digCount >= saved.blockCrushedCount);
		Assert.True(saved.stratumRecord >= 3);
	}

	[Fact]
	public void PauseStopsTheStageContinueResumesQuitReturnsToTitle() {
		string folder = Save();
		string output = Boot.Run(folder, "wait 4;" + PLAY + ";wait 4;tap 695 1282;wait 1;screen;wait 2;screen;"
			+ "tap 375 747;wait 1;screen;pause;wait 1;screen;resume;tap 375 547;wait 3;screen");
		string[] screens = output.Split("--\n");
		string gauge = "sprite Images/UI/time_gauge_end at \\(\\d+, 1282\\)";

		Assert.Contains("text \"Paused\"", screens[0]);
		// The time gauge's end stays at the same position across two seconds of pause, which shows
		// the clock is stopped.
		Assert.Equal(Regex.Match(screens[0], gauge).Value, Regex.Match(screens[1], gauge).Value);
		Assert.DoesNotContain("Paused", screens[2]);
		Assert.Contains("music Audio/BGM/25_bpm130", screens[2]);
		// The app-level pause command also brings up the pause screen, and quitting from there
		// returns to the title board.
		Assert.Contains("text \"Paused\"", screens[3]);
		Assert.Contains("sprite Images/UI/title_board", screens[4]);
	}

	[Fact]
	public void SidewaysMovesStopAtTheEdges() {
		string folder = Save(d => d.playerLevel = 999);
		string output = Boot.Run(folder, "wait 4;" + PLAY + ";wait 4;hold 50 500 5;screen;hold 700 500 8;screen");
		string[] screens = output.Split("--\n");

		// After the holds the player stands at x 91 on the left and 691 on the right, the limits
		// of sideways movement.
		Assert.Contains("skeleton Spine/enji/enji_SkeletonData enji_left at (91, 839)", screens[0]);
		Assert.Contains("skeleton Spine/enji/enji_SkeletonData enji_right at (691, 839)", screens[1]);
	}
}
