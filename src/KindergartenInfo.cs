using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// Records card for one reached area: the kindergarten's photo on its base with its name below.
/// x and y are the card centre; the swipe view moves the card.
/// </summary>
public class KindergartenInfo : SwipeViewItem {
	private List<Instance> instances;
	private UITextPro nameText;

	public KindergartenInfo(Game game, Records records, int area, SwipeView swipeView, float x, float y) : base(x, y) {
		instances = new List<Instance>();

		Instance inst = new Instance(x, y);
		Image.Set(inst, game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_PHOTO_BASE));
		Position.SetDepth(inst, -21);
		instances.Add(inst);

		inst = new Instance(x, y + 25);
		Image.Set(inst, game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_PHOTO[area]));
		Position.SetDepth(inst, -22);
		instances.Add(inst);

		nameText = new UITextPro(game.ui, x, y - 150, string.Empty, game.textLoader.Get("kindergarten_name_" + area));
		nameText.SetFont("regular");
		nameText.SetColor(Color.black);
		nameText.SetDepth(-23);
		nameText.ScaleToWidth(400);
	}

	public override void Move(float inertia) {
		base.Move(inertia);
		foreach (Instance inst in instances) {
			Position.Move(inst, inertia, 0);
		}
		nameText.Move(inertia, 0);
	}

	public override void Destroy() {
		for (int i = instances.Count - 1; i >= 0; i--) {
			instances[i].Destroy();
		}
		instances.Clear();
		nameText.Destroy();
	}
}
