using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// Reference book page for one haniwa: name, rarity stars, and either its description with a
/// details button (collected) or a hint of where it is dug (not collected). x and y are the page
/// centre; the swipe view moves the page.
/// </summary>
public class HaniwaInfo : SwipeViewItem {
	private const int MAX_STARS = 3;

	private Game game;
	private Reference reference;
	private SwipeView swipeView;
	private int id;
	private bool pressed;
	private Instance button;
	private List<Instance> instances;
	private List<UITextPro> texts;

	public HaniwaInfo(Game game, Reference reference, SwipeView swipeView, int id, float x, float y) : base(x, y) {
		this.game = game;
		this.reference = reference;
		this.swipeView = swipeView;
		this.id = id;
		pressed = false;
		button = null;
		instances = new List<Instance>();
		texts = new List<UITextPro>();

		string name = game.haniwaLoader.GetHaniwaName(id);
		bool open = game.saveDataManager.HaniwaCollected(id) > 0;
		int area = GetArea();

		UITextPro text;

		AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_NAME_BALLOON), x, y + 150, -12);
		if (open) {
			text = AddText(x, y + 152, game.textLoader.Get("haniwa_name_" + name), Color.white);
		} else {
			text = AddText(x, y + 152, game.textLoader.Get("reference_unknown"), Color.white);
		}
		text.ScaleToWidth(360);

		AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_STARS_BALLOON), x, y + 80, -12);
		int stars = GetRarity(area);
		for (int i = 0; i < MAX_STARS; i++) {
			if (i < stars) {
				AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_STAR_ON), x + (i - 1) * 48, y + 80, -13);
			} else {
				AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_STAR_OFF), x + (i - 1) * 48, y + 80, -13);
			}
		}

		if (open) {
			AddText(x, y - 5, game.textLoader.Get("haniwa_description_" + name), Color.black);
			button = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_BUTTON), x, y - 140, -12);
		} else if (area <= game.CurrentArea) {
			// The hint names the kindergarten it is dug in, once that area is reached.
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_HINT_SOON), x, y + 20, -12);
			AddText(x, y - 25, game.textLoader.Get("kindergarten_name_" + area), Color.black);
		} else {
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_HINT_LOCKED), x, y + 20, -12);
			AddText(x, y - 25, game.textLoader.Get("reference_unknown"), Color.black);
		}
		AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_UNDERLINE), x, y - 65, -12);
	}

	/// <summary>
	/// The first area (1 to MAX_AREAS) where the haniwa can be dug; MAX_AREAS + 1 when none.
	/// </summary>
	private int GetArea() {
		for (int area = 1; area <= Game.MAX_AREAS; area++) {
			if (game.haniwaAppearanceLoader.GetAllHaniwas(area).Contains(id)) {
				return area;
			}
		}
		return Game.MAX_AREAS + 1;
	}

	/// <summary>
	/// Stars rank the haniwa by coin reward among the regular haniwa of its area, as GetRareHaniwa
	/// ranks them: the cheapest gets 1, capped at MAX_STARS. A special haniwa gets MAX_STARS.
	/// </summary>
	private int GetRarity(int area) {
		if (game.haniwaLoader.SpecialHaniwa(id)) {
			return MAX_STARS;
		}
		if (area > Game.MAX_AREAS) {
			return 1;
		}
		int reward = game.haniwaLoader.GetHaniwaReward(id, 0);
		int stars = 1;
		List<int> counted = new List<int>();
		foreach (int other in game.haniwaAppearanceLoader.GetAllHaniwas(area)) {
			if (other != id && !counted.Contains(other) && !game.haniwaLoader.SpecialHaniwa(other)) {
				counted.Add(other);
				if (game.haniwaLoader.GetHaniwaReward(other, 0) < reward) {
					stars++;
				}
			}
		}
		return Mathf.Min(stars, MAX_STARS);
	}

	public override void Update() {
		if (button == null || game.ui.sub != null) {
			return;
		}

		if (Input.GetMouseButtonDown(0)) {
			if (MouseInButton()) {
				pressed = true;
				Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_BUTTON_PRESSED));
				game.audioPlayer.Play(AudioPlayer.SE.Tap);
			}
		} else if (Input.GetMouseButtonUp(0)) {
			if (pressed) {
				Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_INFO_BUTTON));
				// A swipe that started on the button does not open the details.
				if (MouseInButton() && !swipeView.DidScroll()) {
					reference.ShowHaniwaDetail(id);
				}
			}
			pressed = false;
		}
	}

	private bool MouseInButton() {
		// The hit box is 220 by 80, centred on the button.
		Rect rect = new Rect(button.X - 110, button.Y - 40, 220, 80);
		return rect.Contains(new Vector2(swipeView.GetMouseX(), swipeView.GetMouseY()));
	}

	public override void Move(float inertia) {
		base.Move(inertia);
		foreach (Instance inst in instances) {
			Position.Move(inst, inertia, 0);
		}
		foreach (UITextPro text in texts) {
			text.Move(inertia, 0);
		}
	}

	private Instance AddInstance(SpriteResource sprite, float x, float y, float depth) {
		Instance inst = new Instance(x, y);
		Image.Set(inst, sprite);
		Position.SetDepth(inst, depth);
		instances.Add(inst);
		return inst;
	}

	private UITextPro AddText(float x, float y, string str, Color color) {
		UITextPro text = new UITextPro(game.ui, x, y, string.Empty, str);
		text.SetFont("regular");
		text.SetColor(color);
		text.SetDepth(-14);
		texts.Add(text);
		return text;
	}

	public override void Destroy() {
		for (int i = instances.Count - 1; i >= 0; i--) {
			instances[i].Destroy();
		}
		instances.Clear();
		foreach (UITextPro text in texts) {
			text.Destroy();
		}
		texts.Clear();
	}
}
