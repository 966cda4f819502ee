/*
 * An element with no behaviour added to the base class.
 */
using UnityEngine;

public class UIImage : UIElement {
	public UIImage(UI ui, float x, float y, float depth) : base (ui, x, y, depth) {
	}
}
