/*
 * A horizontal bar made of a middle image stretched by a size factor and an end cap placed at its
 * right edge, both measured from the element's X. SetSprite must run before SetSize, Update, Move,
 * SetVisible or Destroy, because those all use the two images.
 */
using UnityEngine;

public class UIGauge : UIElement {
	public string tag;
	private Logic.Instance midImage = null;
	private Logic.Instance endImage = null;
	private float size = 0;
	private float origWidth = 0;

	public UIGauge(UI ui, float x, float y, float depth, string tag) : base(ui, x, y, depth) {
		this.tag = tag;
	}

	public void SetSprite(Logic.SpriteResource sprite, Logic.SpriteResource endSprite) {
		midImage = new Logic.Instance(X, Y);
		Logic.Image.Set(midImage, sprite);
		Logic.Position.SetDepth(midImage, depth);
		// The sprite's pixel width is the full length at size 1, the base for all later placement.
		origWidth = sprite.sprite.rect.width;
		Logic.Position.Move(midImage, origWidth*0.5f, 0);

		endImage = new Logic.Instance(X, Y);
		Logic.Image.Set(endImage, endSprite);
		Logic.Position.SetDepth(endImage, depth);
		SetSize(1);
	}

	public override void Update() {
		SetSize(size);
	}

	public override void Move(float x, float y) {
		base.Move(x, y);
		Logic.Position.Move(midImage, x, y);
		Logic.Position.Move(endImage, x, y);
	}

	public void SetSize(float size) {
		// A gauge hidden for being too small shows again once it grows.
		if (this.size < 0.01f && size >= 0.01f) SetVisible(true);
		this.size = size;
		if (size < 0.01f) SetVisible(false); // Disappear if too small
		else {
			Logic.Image.SetScale(midImage, size, 1);
			// The middle image is centred at half its scaled width. For example, width 100 and
			// size 0.4 put its centre at X+20 and the end cap at X+40.
			Logic.Position.Set(midImage, X + (origWidth*size*0.5f), Y);
			Logic.Position.Set(endImage, midImage.X + (origWidth*size*0.5f), Y);
		}
	}

	public void SetVisible(bool visible) {
		Logic.Image.SetVisible(midImage, visible);
		Logic.Image.SetVisible(endImage, visible);
	}

	public override void Destroy() {
		base.Destroy();
		midImage.Destroy();
		endImage.Destroy();
		ui.RemoveUpdateElement(this);
		// Destroying the gauge also clears the UI's gauge reference and drops it from per-frame
		// updates.
		ui.ClearGauge();
	}
}
