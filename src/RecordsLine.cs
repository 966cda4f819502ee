using UnityEngine;
using Logic;

/// <summary>
/// Records list separator between the stats and the skills. x and y are its centre measured from
/// the top left of the scroll view.
/// </summary>
public class RecordsLine : ScrollViewItem {
	private ScrollView scrollView;
	private float yView;
	private Instance line;

	public RecordsLine(ScrollView scrollView, float x, float y) : base(x, y) {
		this.scrollView = scrollView;
		yView = scrollView.yView;

		line = new Instance(scrollView.xLeft + x, scrollView.yTop + y + yView);
		// The same separator line as the carpenter screen.
		Image.Set(line, ResourceLoader.CARPENTER_LINE.path);
		Position.SetDepth(line, 1);
	}

	public override void Update() {
		// Follows the scroll offset of the list.
		Position.Move(line, 0, scrollView.yView - yView);
		yView = scrollView.yView;
	}

	public override void Destroy() {
		line.Destroy();
	}
}
