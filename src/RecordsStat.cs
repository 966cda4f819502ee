using UnityEngine;
using System.Collections.Generic;
using Logic;

/// <summary>
/// Records list row: a stat's name on the left and its value on the right. x and y are the row
/// centre measured from the top left of the scroll view.
/// </summary>
public class RecordsStat : ScrollViewItem {
	private ScrollView scrollView;
	private float yView;
	private List<UITextPro> texts;

	public RecordsStat(Game game, ScrollView scrollView, string textId, long value, float x, float y) : base(x, y) {
		this.scrollView = scrollView;
		yView = scrollView.yView;
		texts = new List<UITextPro>();

		float rx = scrollView.xLeft + x;
		float ry = scrollView.yTop + y + yView;

		// Left aligned text starts 50 units left of its position and right aligned text ends 50
		// units right of it, so the row spans 270 either side of its centre.
		UITextPro text = new UITextPro(game.ui, rx - 220, ry, string.Empty, game.textLoader.Get(textId));
		text.Align("left");
		texts.Add(text);

		text = new UITextPro(game.ui, rx + 220, ry, string.Empty, string.Format("{0:n0}", value));
		text.Align("right");
		texts.Add(text);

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
		foreach (UITextPro text in texts) {
			text.Move(0, dy);
		}
	}

	public override void Destroy() {
		foreach (UITextPro text in texts) {
			text.Destroy();
		}
		texts.Clear();
	}
}
