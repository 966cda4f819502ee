/*
 * Shows a 75%-alpha black overlay scaled by 12 with a spinner sprite at the next depth, -91
 * against -90. Update turns the spinner, and Destroy removes both instances.
 */
using UnityEngine;
using Logic;

public class LoadingSpinner {

	private Game game;
	private Logic.Instance black;
	private Logic.Instance image;
	private float angle;
	private int count;

	public LoadingSpinner(Game game) {
		this.black = new Logic.Instance(0, 0);
		Logic.Image.Set(black, "black");
		Logic.Image.SetScale(black, 12f);
		Logic.Image.SetAlpha(black, 0.75f);
		Logic.Position.SetDepth(black, -90);

		this.image = new Logic.Instance(0, 0);
		Logic.Image.Set(image, game.resourceLoader.GetSprite(ResourceLoader.LOADING_SPINNER));
		Logic.Position.SetDepth(image, -91);
		this.angle = 0;
		this.count = 0;
	}

	public void Update() {
		// The angle advances only on every second call, by -30 degrees, so a full turn takes 24
		// calls.
		count++;
		if (count == 2) {
			count = 0;
			angle -= 30;
			Logic.Image.SetAngle(image, angle);
		}
	}

	public void Destroy() {
		black.Destroy();
		image.Destroy();
	}
}
