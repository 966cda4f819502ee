/*
 * A button for one of four skills, chosen by actionParam. actionParam must be set, for example
 * through SetAction, before Init, because Init picks the animation frames and sprites by it.
 * SetState swaps sprites by skill state: InUse adds a selector image and a four-frame animation,
 * and Cooldown removes them. Press works only in the Ready state and lifts the button 3 units
 * once. Reset lowers it again, and both Release and Reset clear the game's skillButtonPressing
 * flag. Extra labels sit in texts, so Move and Destroy handle them together.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISkillButton : UIButton {
	public Logic.Instance animation = null;
	public Skill skill = null;
	private Game game;
	private Skill.States state = Skill.States.Locked;
	private Logic.SpriteResource spriteLocked;
	private Logic.SpriteResource spriteReady;
	private Logic.SpriteResource spriteCooldown;
	private UITextPro textPre;
	private List<UITextPro> texts;
	private string timeString;
	private Logic.Instance selector = null;
	private bool movedAtPress = false;
	
	private List<Logic.SpriteResource> anim = null;
	/// <summary>
	/// There is one frame list per skill index from 0 to 3; Init fills only the list for this
	/// button's index.
	/// </summary>
	private List<Logic.SpriteResource>[] anims =
		new List<Logic.SpriteResource>[4] { new List<Logic.SpriteResource>(), new List<Logic.SpriteResource>(), new List<Logic.SpriteResource>(), new List<Logic.SpriteResource>() };


	public UISkillButton(Game game, UI ui, float x, float y, float depth, string text) : base (ui, x, y, depth, text) {
		this.game = game;
	}

	public void Init() {
		switch (actionParam) {
			case 0: anims[0].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_EXTRA_STRENGTH[0])); anims[0].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_EXTRA_STRENGTH[1])); anims[0].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_EXTRA_STRENGTH[2])); anims[0].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_EXTRA_STRENGTH[3])); break;
			case 1: anims[1].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TIME_FREEZE[0])); anims[1].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TIME_FREEZE[1])); anims[1].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TIME_FREEZE[2])); anims[1].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TIME_FREEZE[3])); break;
			case 2: anims[2].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TELEKINESIS[0])); anims[2].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TELEKINESIS[1])); anims[2].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TELEKINESIS[2])); anims[2].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_TELEKINESIS[3])); break;
			case 3: anims[3].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_FEVER[0])); anims[3].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_FEVER[1])); anims[3].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_FEVER[2])); anims[3].Add(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_FEVER[3])); break;
			default: Debug.Log("[!] actionParam out of bounds: " + actionParam); break;
		}
		anim = anims[actionParam];
		spriteLocked = game.resourceLoader.GetSprite(ResourceLoader.SKILL_LOCKED);
		spriteReady = game.resourceLoader.GetSprite(ResourceLoader.SKILL[actionParam]);
		spriteCooldown = game.resourceLoader.GetSprite(ResourceLoader.SKILL_OFF[actionParam]);
		// The pressed sprite is the ready sprite, so pressing changes no image and only the lift
		// shows the press.
		SetSprite(spriteReady, spriteReady);

		timeString = game.textLoader.Get("time_left");
		// The time label sits 20 units from the centre on Y and is moved and destroyed through
		// texts.
		textPre = new UITextPro(ui, X, Y - 20, "pre", string.Empty);
		textPre.SetSize(UITextPro.fontSizes.Small);
		texts = new List<UITextPro>();
		texts.Add(textPre);
		foreach (UITextPro t in texts) {
			t.SetOutline(true);
		}
		// This applies the state held before Init, Locked by default, now that its sprites are
		// loaded.
		SetState(state);
	}

	public void UpdateTimeText(int mins) {
		// The "%1" placeholder in the localised string becomes the minute count.
		textPre.SetText(timeString.Replace("%1", mins.ToString()));
	}

	public override void Move(float x, float y) {
		base.Move(x, y);
		if (selector != null) Logic.Position.Move(selector, x, y);
		if (animation != null) Logic.Position.Move(animation, x, y);
		foreach (UITextPro t in texts) {
			t.Move(x, y);
		}
	}

	public override void Press() {
		if (state == Skill.States.Ready) {
			base.Press();
			game.skillButtonPressing = true;
			// movedAtPress stops repeated presses from lifting the button more than once before
			// Reset.
			if (!movedAtPress) {
				Move(0, -3);
				movedAtPress = true;
			}
		}
	}

	public override void Release() {
		// Release leaves pressed set, so Reset must follow to restore the sprite and lower the
		// button.
		if (pressed) {
			ui.DoAction(action, actionParam);
			if (game.tutorial.HasStarted()) game.tutorial.NextMessage();
		}
		game.skillButtonPressing = false;
	}

	public override void Reset() {
		base.Reset();
		if (movedAtPress) {
			Move(0, 3);
			movedAtPress = false;
		}
		game.skillButtonPressing = false;
	}

	public void SetState(Skill.States state) {
		this.state = state;
		switch (state) {
			case Skill.States.Locked:
				SetSprite(spriteLocked);
				break;
			case Skill.States.Ready:
				SetSprite(spriteReady);
				break;
			case Skill.States.InUse:
				SetSprite(game.resourceLoader.GetSprite(ResourceLoader.UI_SKILL_IN_USE));

				// The selector sits one depth step and the animation two steps from the button,
				// which keeps their order fixed relative to it.
				selector = new Logic.Instance(X, Y);
				Logic.Image.Set(selector, game.resourceLoader.GetSprite(ResourceLoader.SKILL_ON));
				Logic.Position.SetDepth(selector, depth-1);

				animation = new Logic.Instance(X, Y-4);
				Logic.Image.Set(animation, anim[0], anim[1], anim[2], anim[3]);
				// The animation cycles through the four frames of this skill's list.
				animation.imageSpeed = 0.25f;
				Logic.Position.SetDepth(animation, depth-2);
				break;
			case Skill.States.Cooldown:
				SetSprite(spriteCooldown);
				// Setting these to null lets Move and Destroy skip them.
				if (selector != null) { selector.Destroy(); selector = null; }
				if (animation != null) { animation.Destroy(); animation = null; }
				break;
		}
	}

	public int GetNum() {
		return actionParam;
	}

	public void SetSelectorAlpha(float alpha) {
		// selector exists only while the skill is in use.
		Logic.Image.SetAlpha(selector, alpha);
	}

	public override void Destroy() {
		base.Destroy();
		if (selector != null) selector.Destroy();
		if (animation != null) animation.Destroy();
		// The skill's back-reference is cleared so it no longer points at a destroyed button.
		if (skill != null) skill.button = null;
		foreach (UITextPro t in texts) {
			t.Destroy();
		}
		texts.Clear();
	}
}
