/*
 * Base for UI pieces: it holds the owning UI, a sprite, a hit rect and an optional label that
 * moves with the element. Tweens run as coroutines on the UI's main object. Each StartTween adds
 * one to the UI's tween count, and exactly one of FinishTween or StopTween takes it away. While a
 * tween runs, PointInRect reports no hit. Disappear plays the configured exit tween after its wait
 * and then calls Destroy, or destroys at once when the tween type is "none".
 */
using System.Collections;
using UnityEngine;

public class UIElement : Logic.Instance {
	protected UI ui;
	protected Logic.SpriteResource sprite = null;
	protected Rect rect;
	protected float depth;
	protected UITextPro text = null; // UI Text

	private string tween_out = "none";
	private string ease_out = string.Empty;
	private float ease_out_speed = 1.0f;
	private float out_start_a, out_start_b, out_end_a, out_end_b, out_wait;
	private Coroutine currentTween;
	private float textOffsetX = 0, textOffsetY = 0;

	public UIElement(UI ui, float x, float y, float depth) : base(x, y) {
		this.ui = ui;
		// The depth argument is relative to the UI's default depth.
		this.depth = ui.defaultDepth + depth;
		sprite = null;
		// The default hit rect is 64 by 64 and centred on the start position; SetRect replaces it
		// with one offset from the current position.
		rect = new Rect(X - 32, Y - 32, 64, 64);
		text = null;
	}

	// Add a text element to a button, image etc.
	public void SetText(string str, float xOffset, float yOffset, UITextPro.fontSizes size=UITextPro.fontSizes.Medium) {
		// The offsets are stored so the scale tween can scale the label's distance from the
		// element along with the image.
		textOffsetX = xOffset; textOffsetY = yOffset;
		text = new UITextPro(ui, X + xOffset, Y + yOffset, string.Empty, str);
		text.SetSize(size);
		text.SetFont("regular");
	}

	public void UpdateText(string str) {
		if (text != null) text.SetText(str);
	}

	public void UpdateTextFont(string font) {
		if (text != null) text.SetFont(font);
	}

	// Returns the text element
	public UITextPro Text() {
		return text;
	}

	void SetVisible(bool visible) {
		Logic.Image.SetVisible(this, visible);
	}

	public virtual void Move(float x, float y) {
		Logic.Position.Move(this, x, y);
		// The hit rect moves with the element, so later hit tests follow it.
		rect.x += x; rect.y += y;
		if (text != null) {
			text.Move(x, y);
		}
	}

	public void SetSprite(Logic.SpriteResource sprite) {
		this.sprite = sprite;
		Logic.Image.Set(this, sprite);
		Logic.Position.SetDepth(this, depth);
	}

	public string GetImagePath() {
		if (sprite == null) return string.Empty;
		return sprite.imagePath;
	}

	public void SetTweenOut(string tween, string easing, float speed, float start_a, float start_b, float end_a, float end_b, float wait) {
		tween_out = tween;
		ease_out = easing;
		ease_out_speed = speed;
		out_start_a = start_a;
		out_start_b = start_b;
		out_end_a = end_a;
		out_end_b = end_b;
		out_wait = wait;
	}

	public void SetRect(float x1, float y1, float w, float h) {
		rect = new Rect(X + x1, Y + y1, w, h);
	}

	public bool PointInRect(float x, float y) {
		// No element is hittable mid-tween, so a moving button cannot be pressed.
		if (currentTween != null) return false;
		return rect.Contains(new Vector2(x, y));
	}

	public void TweenIn(string type, string easing, float speed, float start_a, float start_b, float end_a, float end_b, float wait) {
		// The element and its label stay hidden through the real-time wait and appear only once
		// the tween starts.
		SetVisible(false);
		if (text != null) text.SetVisible(false);
		Logic.Utils.WaitUntilActionInRealtime(wait, () => {
			StartTween(type, easing, speed, start_a, start_b, end_a, end_b);
			SetVisible(true);
			if (text != null) text.SetVisible(true);
			// Text and gauge elements hide through their own SetVisible, so it is called again,
			// and Update syncs the text object or the gauge parts to the new position.
			if (this is UITextPro) {
				var thistext = (UITextPro)this;
				thistext.SetVisible(true);
				thistext.Update();
			}
			else if (this is UIGauge) {
				var gauge = (UIGauge)this;
				gauge.SetVisible(true);
				gauge.Update();
			}
		});
	}

	private void StartTween(string type, string easing, float speed, float start_a, float start_b, float end_a, float end_b, System.Action endAction=null) {
		StopTween();
		ui.CountStartTween(1);
		// With no game object, the tween is counted and finished at once, so the count stays
		// balanced and endAction still runs.
		if (gameObj == null) {
			Debug.Log("UIElement game object == null (!!!)");
			FinishTween(endAction);
			return;
		}
		switch (type) {
			case "scale":
				Logic.Image.SetScale(this, start_a, start_b);
				currentTween = ui.GetMain().StartCoroutine(TweenToScale(this, easing, start_a, start_b, end_a, end_b, speed, endAction));
				break;
			case "position":
				// Position arguments are offsets from the current position, and the b offsets are
				// subtracted from Y. For example, Y=100 with start_b=10 starts at Y 90.
				start_a = X + start_a;
				start_b = Y - start_b;
				end_a = X + end_a;
				end_b = Y - end_b;
				Logic.Position.Set(this, start_a, start_b);
				currentTween = ui.GetMain().StartCoroutine(TweenToPosition(this, easing, start_a, start_b, end_a, end_b, speed, endAction));
				break;
		}
	}

	private void FinishTween(System.Action endAction) {
		// The tween ends here, so it is counted down once below rather than by StopTween.
		currentTween = null;
		ui.CountStartTween(-1);
		if (endAction != null) endAction();
		// Once its tween ends, a text or gauge element no longer needs per-frame updates.
		if (this is UITextPro || this is UIGauge) ui.RemoveUpdateElement(this);
	}

	private IEnumerator TweenToScale(Logic.Instance inst, string easing, float xScale0, float yScale0, float xScale, float yScale, float speed, System.Action endAction) {
		speed *= 2;
		Transform tr = inst.spriteRenderer.transform;
		float xSc = tr.localScale.x, ySc = tr.localScale.y;
		// The step is the doubled speed divided by the remaining scale distance, times the fixed
		// frame time. For example, speed 1, distance 0.5 and frame time 0.02 give step 0.08, about
		// 13 frames. A speed of 0 skips the loop and snaps to the end scale.
		float step = (speed) / Logic.Position.Distance(xSc, ySc, xScale, yScale) * Time.fixedUnscaledDeltaTime;
		float t = 0; if (step > 0) while (t <= 1.0) {
			t += step;
			switch(easing) {
				case "berp": xSc = Logic.Utils.Berp(xScale0, xScale, t); ySc = Logic.Utils.Berp(yScale0, yScale, t); break;
				// Linear mode lerps from the current value rather than the start, so each frame
				// covers a growing share of what remains.
				case "linear": default: xSc = Mathf.Lerp(xSc, xScale, t); ySc = Mathf.Lerp(ySc, yScale, t); break;
			}
			tr.localScale = new Vector3(xSc, ySc);
			if (text != null) { // Text follows the image while the image tweens
				// The label offset is multiplied by the current scale and converted to world
				// units, so the label keeps its place relative to the shrinking or growing image.
				text.SetPosition((X + textOffsetX*xSc)*Logic.Position.SCALE, (Y + textOffsetY*ySc)*Logic.Position.SCALE);
				text.SetScale(xSc, ySc);
			}
			yield return null;
		}
		// Snapping to the exact target removes any overshoot or leftover from the final step.
		tr.localScale = new Vector3(xScale, yScale);
		FinishTween(endAction);
	}

	private IEnumerator TweenToPosition(Logic.Instance inst, string easing, float x0, float y0, float x, float y, float speed, System.Action endAction) {
		speed *= 2;
		Transform tr = inst.gameObj.transform;
		float posX = tr.position.x, posY = tr.position.y;
		// The coordinates are converted from UI units to world units to match the transform.
		x0 *= Logic.Position.SCALE; y0 *= Logic.Position.SCALE; x *= Logic.Position.SCALE; y *= Logic.Position.SCALE;
		float step = (speed) / Logic.Position.Distance(posX, posY, x, y) * Time.fixedUnscaledDeltaTime;
		float t = 0; if (step > 0) while (t <= 1.0) {
			t += step;
			switch (easing) {
				case "berp": posX = Logic.Utils.Berp(x0, x, t); posY = Logic.Utils.Berp(y0, y, t); break;
				case "linear": default: posX = Mathf.Lerp(posX, x, t); posY = Mathf.Lerp(posY, y, t); break;
			}
			tr.position = new Vector3(posX, posY, inst.depth);
			if (text != null) text.SetPosition(posX + textOffsetX*Logic.Position.SCALE, posY + textOffsetY*Logic.Position.SCALE);
			yield return null;
		}
		tr.position = new Vector3(x, y, inst.depth);
		FinishTween(endAction);
	}

	// Stop any ongoing tween; a stopped tween never reaches FinishTween, so it is counted down here
	private void StopTween() {
		if (currentTween != null) {
			// A stopped coroutine never reaches FinishTween, so its endAction does not run.
			currentTween = Logic.Utils.StopCoroutines(currentTween);
			ui.CountStartTween(-1);
		}
	}

	public void Disappear() {
		if (tween_out != "none") {
			// The exit tween ends by calling Destroy; Destroy's StopTween then finds currentTween
			// already cleared.
			Logic.Utils.WaitUntilActionInRealtime(out_wait, () => {
				StartTween(tween_out, ease_out, ease_out_speed, out_start_a, out_start_b, out_end_a, out_end_b, () => { Destroy(); });
			});
		} else Destroy();
	}

	public override void Destroy() {
		// Stopping first keeps the UI's tween count right if the element is destroyed mid-tween.
		StopTween();
		ui.RemoveElement(this);
		base.Destroy();
		if (text != null) text.Destroy();
	}
}
