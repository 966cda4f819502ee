/*
 * Starts the game from a boot screen. For the first 60 updates it only waits, showing the main
 * image and logo at update 30. After that, each update runs one step of LoadNextStep, so the heavy
 * loading is spread across frames. The final step removes the splash and moves to the title
 * screen, or to the tutorial room if the intro tutorial hasn't been completed.
 */
using UnityEngine;
using Logic;

public class Loading : Room {
	private Instance mainImage;
	private Logo logo;

	private Instance testVersion;

	private int currentFile;
	private int step;
	private int wait;
	private bool loadingFile;
	private bool done;

	public Loading(Game game) : base(game) {
		Cam.SetPosition(0, 0);

		step = 0;
		done = false;

		mainImage = null;
		wait = 0;

		logo = null;

		testVersion = null;

		currentFile = 0;
		loadingFile = false;

		// Clears file data left over from earlier runs before anything is loaded.
		game.fileData.Clear();
	}

	public override void Update() {
		// The splash is created halfway through the wait, so it has 30 frames on screen before
		// loading starts.
		if(wait < 60) {
			wait += 1;
			if(wait == 30) {
				mainImage = new Instance(0, 0);
				Image.Set(mainImage, game.resourceLoader.GetSprite(ResourceLoader.MAIN_IMAGE));
				Image.SetScale(mainImage, 1.334f);
				Position.SetDepth(mainImage, -19);

				logo = new Logo(game, null, 0, 0);
			}
			return;
		}

		LoadNextStep();
	}

	/// <summary>
	/// Runs one loading step per frame so the screen keeps rendering between heavy loads; step
	/// selects which one runs.
	/// </summary>
	private void LoadNextStep() {
		switch (step) {
			case 0:
				if(game.UserId.Equals(string.Empty)){
					game.RegisterUser();
				} else{
					UnityEngine.Debug.Log("Returning user: " + game.UserId);
				}

				// Text and data tables load first, because the image loading in step 1 reads from
				// the haniwa loader.
				game.textLoader.Load();
				game.overallSettingsLoader.Load();
				game.stageLoader.Load();
				game.haniwaLoader.Load();
				game.haniwaAppearanceLoader.Load();
				game.skillsLoader.Load();

				Cam.SetColor(Color.black);

				break;

			case 1:
				Haniwa.LoadImages(game.haniwaLoader);
				Coin.LoadSprites(game);
				RouletteItem.LoadSprites();
				break;

			case 2:
				game.audioPlayer.LoadSounds();
				break;

			case 3:
				game.resourceLoader.LoadFonts();
				game.resourceLoader.LoadPopup();
				break;

			case 4:
				game.resourceLoader.LoadTitle();
				break;

			case 5:
				// mainImage and logo are non-null here, because they were created at wait 30
				// before any step runs.
				game.main.StopBorderTweens();

				mainImage.Destroy();
				mainImage = null;
				game.resourceLoader.UnloadSprite(ResourceLoader.MAIN_IMAGE);

				logo.Destroy();
				logo = null;
				// The logo sprite is unloaded using the current language as its index.
				game.resourceLoader.UnloadSprite(ResourceLoader.LOGO[(int)game.language]);

				if (game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Intro)) {
					game.GoToRoom(new Title(game, true));
				} else {
					game.GoToRoom(new TutorialRoom(game));
				}
				break;
		}

		// step keeps increasing after the room change, so later calls match no case and do
		// nothing.
		step += 1;
	}

	/// <summary>
	/// Each splash object is destroyed only if it still exists, because step 5 may already have
	/// removed it and set the field to null.
	/// </summary>
	public override void Destroy() {
		if(logo != null)
			logo.Destroy();

		if(testVersion != null) {
			testVersion.Destroy();
		}

		if(mainImage != null)
			mainImage.Destroy();
	}
}
