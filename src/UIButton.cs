/*
 * A touch button that swaps to its pressed sprite and nudges its label on Press, fires its stored
 * action through the UI on Release only if Press took effect, and restores sprite and label on
 * Reset. Callers drive it as Press, then Release, then Reset. Press's label offset is undone only
 * by Reset, and Enable moves the label by its own 5 units.
 */
using UnityEngine;

public class UIButton : UIElement {
	public string action = "none";
	public int actionParam = 0;
	/// <summary>
	/// buttonType decides how Press and Reset nudge the label: type 1 moves it 5 units along X,
	/// type 0 moves it 5 units along Y.
	/// </summary>
	public int buttonType = 0; // 0 Normal, 1 Overlay
	public string textId = null;
	protected bool pressed = false;
	protected bool enabled = true;
	private Logic.SpriteResource spritePressing = null;

	public UIButton(UI ui, float x, float y, float depth, string text) : base(ui, x, y, depth) {
		textId = text;
	}

	public void SetAction(string action, int param=0) {
		this.action = action;
		actionParam = param;
	}

	public void SetSprite(Logic.SpriteResource sprite, Logic.SpriteResource spritePressing) {
		SetSprite(sprite);
		this.spritePressing = spritePressing;
	}

	public void Enable(bool enable, string spriteDisabledPath) {
		// Calling with the current state does nothing, so the label is not shifted twice.
		if (enabled == enable) return;
		enabled = enable;
		if (enabled) {
			Logic.Image.Set(this, sprite);
			if (buttonType == 0 && text != null) text.Move(0, 5);
		}
		else {
			// The disabled sprite is looked up under the "UI/" prefix, but the normal sprite field
			// is kept, so enabling restores it.
			Logic.Image.Set(this, ui.GetSprite("UI/" + spriteDisabledPath));
			if (buttonType == 0 && text != null) text.Move(0, -5);
		}
	}

	public void Highlight(float depth) {
		Logic.Position.SetDepth(this, depth);
		if (text != null) text.SetDepth(depth-1);
	}

	public void Unhighlight() {
		Logic.Position.SetDepth(this, depth);
		if (text != null) text.SetDepth(depth-1);
	}

	public virtual void Press() {
		if (!enabled) return;
		Logic.Image.Set(this, spritePressing);
		pressed = true;
		// The tap sound is skipped only when this button toggles sound and sound is currently on.
		if (!action.Equals("toggle_sound") || !ui.game.audioPlayer.soundOn) {
			ui.game.audioPlayer.Play(AudioPlayer.SE.Tap);
		}
		if (text != null) {
			if (buttonType == 1) text.Move(5, 0);
			else if (buttonType == 0) text.Move(0, -5);
		}
	}

	public virtual void Release() {
		// pressed stays true after the action fires; only Reset clears it and restores the sprite
		// and label.
		if (pressed) ui.DoAction(action, actionParam);
	}

	public virtual void Reset() {
		if (pressed) {
			pressed = false;
			if (enabled) Logic.Image.Set(this, sprite);
			if (text != null) {
				if (buttonType == 1) text.Move(-5, 0);
				else if (buttonType == 0) text.Move(0, 5);
			}
		}
	}

	// For restarting the game since the elements need to be recreated
	public void ReloadFont() {
		if (text != null) text.ReloadFont();
	}
}
