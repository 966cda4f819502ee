/*
 * Pause overlay opened as the main UI's sub UI: it dims the stage with a black instance at alpha
 * 0.75 and depth -59, and handles quit and continue after a 0.1 realtime wait, unpausing the game.
 */
using System.Collections.Generic;
using UnityEngine;

using Logic;

public class UIStagePaused: UI {
	private Logic.Instance black;

	public UIStagePaused(Main main, Game game): base(main, game) {
		uiBuilder = new UIBuilder(game, this);
		// Working directory with images and data
		baseFolder = string.Empty;

		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();

		defaultDepth = -60f;

		black = new Logic.Instance(0f, Cam.Y);
		Image.Set(black, "black");
		Image.SetScale(black, 12f);
		Image.SetAlpha(black, 0.75f);
		Position.SetDepth(black, defaultDepth + 1f);
	}

	/// <summary>
	/// Unlike UI.Load, does not clear existing elements first.
	/// </summary>
	public override void Load(string fileName, bool animate = true) {
		if (uiBuilder.Load(fileName))
			uiBuilder.Build(animate);
		else
			Debug.Log("Could not load Stage Paused UI");
	}

	public override void DoAction(string action, int param = 0) {
		switch (action) {
		case "quit_stage":
			Hide();

			game.audioPlayer.StopMusic();
			Utils.WaitUntilActionInRealtime(0.1f, () => {
				Clear();
				// The game is unpaused before the stage quits, and the title is loaded before
				// stage resources are unloaded.
				game.Pause(false);
				Stage stage = (Stage)game.currentRoom;
				stage.Quit();

				game.resourceLoader.LoadTitle();
				game.GoToRoom(new Title(game, true));
				game.resourceLoader.UnloadStage();
			});
			break;
		case "continue_stage":
			Hide();

			Utils.WaitUntilActionInRealtime(0.1f, () => {
				Clear();
				game.Pause(false);
			});
			break;
		}
	}

	public override void Clear() {
		base.Clear();
		black.Destroy();
		// Lets the main UI open another sub UI later.
		game.ui.sub = null;
	}
}
