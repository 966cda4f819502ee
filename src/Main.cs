using System.Collections.Generic;
using UnityEngine;
using Logic;

/// <summary>
/// The start: fits the view to the screen, sets up the camera and the static helpers, then creates
/// the game with its store, video ad and banner ad links, and drives it every frame.
/// </summary>
public class Main : MonoBehaviour {
	public const float DESIGN_WIDTH = 750f;
	public const float DESIGN_HEIGHT = 1334f;

	/// <summary>
	/// Parent of every game object the game creates.
	/// </summary>
	public static GameObject objectContainer;

	public IAPManager iapManager;
	public VampPlayer vamp;
	public BannerAd bannerAd;

	private Game game;
	private List<Coroutine> borderTweens = new List<Coroutine>();
	private List<Instance> borders = new List<Instance>();

	void Start() {
		Application.targetFrameRate = 30;

		// The design area stays whole; the view grows on the screen's longer side.
		float aspect = (float)Screen.height / Screen.width;
		View.width = DESIGN_WIDTH;
		View.height = DESIGN_HEIGHT;
		if (aspect > DESIGN_HEIGHT / DESIGN_WIDTH) {
			View.height = DESIGN_WIDTH * aspect;
		} else {
			View.width = DESIGN_HEIGHT / aspect;
		}
		View.viewToScreenRatio = Screen.width / View.width;
		Camera.main.orthographicSize = View.height * 0.5f * Position.SCALE;

		objectContainer = new GameObject("Objects");
		Cam.main = this;
		Image.main = this;
		Position.main = this;
		Utils.main = this;

		AddBorders();

		game = new Game(this);
		iapManager = new IAPManager(game);
		vamp = new VampPlayer(game);
		bannerAd = new BannerAd(game);
	}

	/// <summary>
	/// Black borders above and below the design area, faded in while the game loads.
	/// </summary>
	private void AddBorders() {
		for (int side = -1; side <= 1; side += 2) {
			Instance border = new Instance(0, side * (DESIGN_HEIGHT * 0.5f + 600f));
			Image.Set(border, "black");
			Image.SetScale(border, 12f);
			Image.SetAlpha(border, 0f);
			Position.SetDepth(border, -99);
			borderTweens.Add(Image.TweenToAlpha(border, 1f, 1f));
			borders.Add(border);
		}
	}

	public void StopBorderTweens() {
		foreach (Coroutine tween in borderTweens) {
			Utils.StopCoroutines(tween);
		}
		borderTweens.Clear();
	}

	void Update() {
		game.Update();
		// The borders follow the camera, so they stay just outside the design area.
		for (int i = 0; i < borders.Count; i++) {
			Position.Set(borders[i], Cam.X, Cam.Y + (i * 2 - 1) * (DESIGN_HEIGHT * 0.5f + 600f));
		}
	}

	void OnApplicationPause(bool paused) {
		bannerAd.Pause(paused);
		if (paused) {
			game.PauseStage();
		}
	}

	void OnApplicationQuit() {
		bannerAd.Quit();
	}
}
