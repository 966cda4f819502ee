/*
 * Popup about push notifications, made from a frame, image, text and dim background created in the
 * constructor, plus buttons from a layout file. Its "next" action records in save data that the
 * notification check was done, saves, and clears. Clear destroys each piece made in the
 * constructor and empties game.ui.sub.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using TMPro;

public class UIPushNotification : UI {
	Popup popup;
	Instance image;
	Instance black;
	UITextPro text;
	public UIPushNotification(Main main, Game game) : base(main, game) {
		uiBuilder = new UIBuilder(game, this);
		baseFolder = string.Empty;
		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();
		defaultDepth = -70;
		//popup box
		popup = new Popup(game, -280, 390, 280, -145, defaultDepth + 1);
		//image
		image = new Instance(0, 70);
		Image.Set(image, game.resourceLoader.GetSprite(ResourceLoader.UI_PUSH_IMAGE));
		Position.SetDepth(image, defaultDepth);
		//text
		text = new UITextPro(this, -175, 250, string.Empty, game.textLoader.Get("popup_push_notifications"));
		text.SetFont("regular");
		text.SetColor(Color.black);
		text.Align("left");
		//black
		black = new Instance(0, 0);
		Image.Set(black, "black");
		Image.SetScale(black, 12);
		Image.SetAlpha(black, 0.75f);
		Position.SetDepth(black, defaultDepth + 4);
	}
	public override void Load(string fileName, bool animate = true) {
		if (uiBuilder.Load(fileName)) {
			uiBuilder.Build(animate);
		} else {
			Debug.Log("Could not load Push Notification UI");
		}
	}
	public override void DoAction(string action, int param = 0) {
		switch (action) {
			//close the popup
			case "next":
				// The flag is saved before Clear, so the choice persists even if the game closes
				// right after.
				game.saveDataManager.saveData.iosNotificationsChecked = true;
				game.saveDataManager.Save();
				Clear();
				break;
		}
	}

	public override void Clear() {
		base.Clear();
		game.ui.sub = null;
		popup.Destroy();
		image.Destroy();
		text.Destroy();
		black.Destroy();
	}
}
