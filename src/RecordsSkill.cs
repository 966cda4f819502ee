using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// Records list row for one skill: its icon, name and level, or a locked icon and an unknown name
/// before it is learned. x and y are the icon centre measured from the top left of the scroll view.
/// </summary>
public class RecordsSkill : ScrollViewItem {
	private ScrollView scrollView;
	private float yView;
	private Instance icon;
	private List<UITextPro> texts;

	public RecordsSkill(Game game, ScrollView scrollView, int skill, float x, float y) : base(x, y) {
		this.scrollView = scrollView;
		yView = scrollView.yView;
		texts = new List<UITextPro>();

		float rx = scrollView.xLeft + x;
		float ry = scrollView.yTop + y + yView;

		int level = game.saveDataManager.saveData.skillLevels[skill];

		icon = new Instance(rx, ry);
		if (level > 0) {
			Image.Set(icon, game.resourceLoader.GetSprite(ResourceLoader.SKILL[skill]));
		} else {
			Image.Set(icon, game.resourceLoader.GetSprite(ResourceLoader.SKILL_LOCKED));
		}
		Position.SetDepth(icon, 1);

		// Left aligned text starts 50 units left of its position and right aligned text ends 50
		// units right of it: the name starts 70 right of the icon and the level ends 500 right.
		UITextPro text;
		if (level > 0) {
			text = new UITextPro(game.ui, rx + 120, ry, string.Empty, game.textLoader.Get("skill_name_" + skill.ToString()));
		} else {
			text = new UITextPro(game.ui, rx + 120, ry, string.Empty, game.textLoader.Get("reference_unknown"));
		}
		text.Align("left");
		texts.Add(text);

		if (level > 0) {
			text = new UITextPro(game.ui, rx + 450, ry, string.Empty, game.textLoader.Get("level_abbreviation") + level.ToString());
			text.Align("right");
			texts.Add(text);
		}

		foreach (UITextPro t in texts) {
			t.SetFont("regular");
			t.SetColor(Color.black);
			t.SetDepth(0);
		}
	}

	public override void Update() {
		// Follows the scroll offset of the list.
		float dy = scrollView.yView - yView;
		yView = scrollView.yView;
		Position.Move(icon, 0, dy);
		foreach (UITextPro text in texts) {
			text.Move(0, dy);
		}
	}

	public override void Destroy() {
		icon.Destroy();
		foreach (UITextPro text in texts) {
			text.Destroy();
		}
		texts.Clear();
	}
}
