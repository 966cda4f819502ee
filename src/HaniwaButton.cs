using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// Grid button of the reference book for one haniwa: its number and face when collected (Open),
/// a silhouette and a lock otherwise. x and y are measured from the top left of the scroll view; a
/// tap scrolls the linked swipe view to this haniwa's page, which Reference then selects.
/// </summary>
public class HaniwaButton : ScrollViewItem {
	public enum States { Locked, Open }
	public States state;

	private Game game;
	private ScrollView scrollView;
	private SwipeView swipeView;
	private int index;
	private bool pressed;
	private float yView;
	private Instance button;
	private Instance lockIcon;
	private List<Instance> instances;
	private List<UITextPro> texts;

	public HaniwaButton(Game game, Reference reference, ScrollView scrollView, int id, int number, float x, float y) : base(x, y) {
		this.game = game;
		this.scrollView = scrollView;
		swipeView = null;
		index = 0;
		pressed = false;
		yView = scrollView.yView;
		lockIcon = null;
		instances = new List<Instance>();
		texts = new List<UITextPro>();

		state = States.Locked;
		if (game.saveDataManager.HaniwaCollected(id) > 0) {
			state = States.Open;
		}

		float bx = scrollView.xLeft + x;
		float by = scrollView.yTop + y + yView;

		button = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BUTTON_LOCKED), bx, by, 3);

		UITextPro text = AddText(bx - 105, by, number.ToString(), 1);
		text.SetSize(UITextPro.fontSizes.Small);

		Instance face;
		if (state == States.Open) {
			face = AddInstance(Haniwa.sprites[id], bx - 45, by, 2);

			// Left aligned text starts 50 units left of its position.
			text = AddText(bx + 60, by, game.textLoader.Get("haniwa_name_" + game.haniwaLoader.GetHaniwaName(id)), 1);
			text.Align("left");
			text.SetSize(UITextPro.fontSizes.Small);
			text.ScaleToWidth(120);
		} else {
			face = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.HANIWA_SILHOUETTE), bx - 45, by, 2);
			lockIcon = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_LOCK), bx + 65, by, 2);
		}
		Image.SetScale(face, 0.6f);

		Select(false);
	}

	public void LinkToInfo(SwipeView swipeView, HaniwaInfo info, int index) {
		this.swipeView = swipeView;
		this.index = index;
	}

	public void Select(bool selected) {
		if (state == States.Open) {
			if (selected) {
				Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BUTTON_OPEN_SELECTED));
			} else {
				Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BUTTON_OPEN));
			}
		} else {
			if (selected) {
				Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BUTTON_LOCKED_SELECTED));
				Image.Set(lockIcon, game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_LOCK_SELECTED));
			} else {
				Image.Set(button, game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_BUTTON_LOCKED));
				Image.Set(lockIcon, game.resourceLoader.GetSprite(ResourceLoader.REFERENCE_LOCK));
			}
		}
	}

	public override void Update() {
		// Follows the scroll offset of the list.
		float dy = scrollView.yView - yView;
		yView = scrollView.yView;
		foreach (Instance inst in instances) {
			Position.Move(inst, 0, dy);
		}
		foreach (UITextPro text in texts) {
			text.Move(0, dy);
		}

		// A tap is a press and release on the button that did not scroll the list.
		if (Input.GetMouseButtonDown(0)) {
			pressed = MouseInRect();
		} else if (Input.GetMouseButtonUp(0)) {
			if (pressed && MouseInRect() && !scrollView.DidScroll() && swipeView != null) {
				game.audioPlayer.Play(AudioPlayer.SE.Tap);
				swipeView.ScrollTo(index);
			}
			pressed = false;
		}
	}

	private bool MouseInRect() {
		if (!scrollView.MouseInside()) {
			return false;
		}
		// The hit box is 280 by 84, centred on the button.
		Rect rect = new Rect(button.X - 140, button.Y - 42, 280, 84);
		return rect.Contains(new Vector2(scrollView.GetMouseX(), scrollView.GetMouseY()));
	}

	private Instance AddInstance(SpriteResource sprite, float x, float y, float depth) {
		Instance inst = new Instance(x, y);
		Image.Set(inst, sprite);
		Position.SetDepth(inst, depth);
		instances.Add(inst);
		return inst;
	}

	private UITextPro AddText(float x, float y, string str, float depth) {
		UITextPro text = new UITextPro(game.ui, x, y, string.Empty, str);
		text.SetFont("regular");
		text.SetColor(Color.black);
		text.SetDepth(depth);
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
