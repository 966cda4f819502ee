/*
 * Plain popup built from a layout file; its "popup_ok" action hides it, then 0.1 s of real time
 * later clears it and, when the current room is the Dojo, tells the Dojo to hide its popup.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using TMPro;

public class UIPopup : UI {
	public UIPopup(Main main, Game game) : base(main, game) {
		uiBuilder = new UIBuilder(game, this);
		baseFolder = string.Empty;
		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();
		defaultDepth = -70;
	}
	public override void Load(string fileName, bool animate = true) {
		if (uiBuilder.Load(fileName)) {
			uiBuilder.Build(animate);
		} else {
			Debug.Log("Could not load Popup UI");
		}
	}
	public override void DoAction(string action, int param = 0) {
		switch (action) {
			//close the popup
			case "popup_ok":
				Hide();
				Utils.WaitUntilActionInRealtime(0.1f, () => {
					Clear();
					if (game.currentRoom is Dojo) {
						var room = game.currentRoom as Dojo;
						room.HidePopup();
					}
				});
				break;
		}
	}

	public override void Clear() {
		base.Clear();
		game.ui.sub = null;
	}
}
