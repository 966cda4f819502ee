/*
 * Popup asking for a store review, made from a frame, image, title, text and dim background
 * created in the constructor, plus buttons from a layout file. "review" clears the popup, opens
 * the store page for the current platform and records an analytics event; "cancel" only clears.
 * Clear destroys each piece made in the constructor and empties game.ui.sub.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using TMPro;

public class UIReviewRequest : UI {
	Popup popup;
	Instance image;
	Instance black;
	UITextPro text;
	UITextPro textTitle;
	public UIReviewRequest(Main main, Game game) : base(main, game) {
		uiBuilder = new UIBuilder(game, this);
		baseFolder = string.Empty;
		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();
		defaultDepth = -70;
		//popup box
		popup = new Popup(game, -280, 360, 280, -110, defaultDepth + 1);
		//image
		image = new Instance(0, 211);
		Image.Set(image, game.resourceLoader.GetSprite(ResourceLoader.UI_REVIEW_REQUEST));
		Position.SetDepth(image, defaultDepth);
		//text
		text = new UITextPro(this, -170, 40, string.Empty, game.textLoader.Get("popup_review_request"));
		text.SetFont("regular");
		text.SetColor(Color.black);
		text.Align("left");
		//title
		textTitle = new UITextPro(this, -170, 192, string.Empty, game.textLoader.Get("popup_review_request_title"));
		textTitle.Align("left");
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
			Debug.Log("Could not load Review Request UI");
		}
	}
	public override void DoAction(string action, int param = 0) {
		switch (action) {
			//close the popup
			case "review":
				//open up app store page
				Clear();
				// Only the iPhone player gets the App Store page; every other platform, the editor
				// included, gets the Google Play page.
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					UnityEngine.Application.OpenURL("https://itunes.apple.com/app/horuhoru/id0000000000?action=write-review");
				} else {
					UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
				}

				//tapjoy
				game.tapjoyAgent.TrackEvent("レビュー", "レビュー遷移", "レビュー訴求", null, 1);
				break;
			case "cancel":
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
		textTitle.Destroy();
		black.Destroy();
	}
}
