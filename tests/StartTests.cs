/*
 * Checks start-up. A blank save shows the splash, the intro pages and the title tutorial. A second
 * boot reads back edited fields. A save holding another type is refused with a serialization
 * error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Xunit;

public class StartTests {
	/// <summary>
	/// Makes four dumps: the splash, two intro pages advanced by taps, and the title with its
	/// tutorial.
	/// </summary>
	const string INTRO = "wait 1;screen;wait 3;screen;tap 375 667;wait 1;screen;tap 375 667;wait 4;screen";

	[Fact]
	public void FirstStartShowsSplashThenIntroThenTitleTutorial() {
		string output = Boot.Run(Boot.NewSaveFolder(), INTRO);
		string[] screens = output.Split("--\n");

		Assert.Contains("creating blank savedata", output);
		Assert.Contains("sprite Images/main at (375, 667)", screens[0]);
		Assert.Contains("sprite Images/Logo/logo_e", screens[0]);
		Assert.Contains("text \"Under this kindergarten...", screens[1]);
		Assert.Contains("text \"Ancient clay figures:", screens[2]);
		Assert.Contains("text \"Let's dig!", screens[3]);
		Assert.Contains("sprite Images/UI/title_board", screens[3]);
		// A label stays in front of its button when the disabled button moves it.
		Assert.True(screens[3].IndexOf("text \"Shop\" at (125, 87)") < screens[3].IndexOf("sprite Images/UI/button_shop3"));
	}

	[Fact]
	public void RestartReadsTheSaveBack() {
		string folder = Boot.NewSaveFolder();
		// The first boot writes the save. The language and sound are then changed so the next boot
		// can be seen reading them back, through the printed save and the Japanese text.
		Boot.Run(folder, "wait 4");
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Equal(1, saved.todaysGameStartups);
		saved.language = (int)Game.LanguageCodes.Japanese;
		saved.sound = false;
		SaveFile.Write(folder, saved);

		string output = Boot.Run(folder, "wait 4;screen");

		Assert.DoesNotContain("creating blank savedata", output);
		Assert.Contains("\"todaysGameStartups\":1,", output);
		Assert.Contains("\"sound\":false,", output);
		Assert.Contains("Returning user: " + saved.userId, output);
		Assert.Contains("text \"この幼稚園の地下には", output);
	}

	[Fact]
	public void SaveFileWithAnotherTypeIsRefused() {
		string folder = Boot.NewSaveFolder();
		SaveFile.Write(folder, new List<object> { 1 });

		// The failure comes out of Boot.Run as a plain Exception whose message names the
		// SerializationException and the list type.
		string error = Assert.Throws<Exception>(() => Boot.Run(folder, "wait 1")).Message;

		Assert.Contains("SerializationException: Unexpected type in savedata: System.Collections.Generic.List`1[[System.Object", error);
	}
}
