using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// One game booted in this test process through the example's own scene setup, on a new save
/// folder and with no time server; its tests run one at a time.
/// </summary>
public static class LiveGame {
	public static readonly Game game;

	static LiveGame() {
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Boot.NewSaveFolder());
		Environment.SetEnvironmentVariable("SERVER_TIME_URL", Boot.NO_TIME_SERVER);
		Program.BuildScene();
		Run(3);
		Main main = GameObject.Find("Main").GetComponent<Main>();
		game = (Game)typeof(Main).GetField("game", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
	}

	public static void Run(float seconds) {
		for (int i = 0; i < seconds * 30; i++) PlayerLoop.Frame(false, 0, 0);
	}

	public static void Tap(float x, float y) {
		PlayerLoop.Frame(true, x, y);
		PlayerLoop.Frame(false, x, y);
	}

	/// <summary>A stage of the area with its player started, not yet the current room.</summary>
	public static Stage NewStage(int area) {
		game.resourceLoader.LoadStage();
		Stage stage = new Stage(game, area);
		stage.Start();
		return stage;
	}
}

[CollectionDefinition("live game", DisableParallelization = true)]
public class LiveGameCollection { }
