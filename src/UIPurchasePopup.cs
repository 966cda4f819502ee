/*
 * Confirmation popup for an in-app purchase opened from the Shop or the Dojo. The caller sets shop
 * or dojo and productId before calling SetContents, because SetContents reads them to lay out
 * images and to put the product's price on the "ok" button. "ok" clears the popup and starts the
 * purchase, whose success callback rebuilds the shop or levels up the dojo; "cancel" only clears.
 * Clear destroys the frame, texts, images and dim background created here.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using TMPro;

public class UIPurchasePopup : UI {
	public Shop shop;
	public Dojo dojo;
	public string productId;
	public string tapjoyId;
	Popup popup;
	Instance black;
	List<Instance> images;
	List<UITextPro> texts;
	public UIPurchasePopup(Main main, Game game) : base(main, game) {
		uiBuilder = new UIBuilder(game, this);
		baseFolder = string.Empty;
		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();
		defaultDepth = -70;
		popup = new Popup(game, -280, 390, 280, -150, defaultDepth + 1);
		//text 
		images = new List<Instance>();
		texts = new List<UITextPro>();
		// Three text slots, filled by index in SetContents: title, description in black, second
		// description in red.
		UITextPro tx = new UITextPro(this, 0, 256, string.Empty, string.Empty);
		tx.SetFont("regular");
		texts.Add(tx);
		tx = new UITextPro(this, 50, 25, string.Empty, string.Empty);
		tx.SetFont("regular");
		tx.SetColor(Color.black);
		tx.SetWrapping(true, 1.75f, TextAlignmentOptions.Left);
		texts.Add(tx);
		tx = new UITextPro(this, 50, -38, string.Empty, string.Empty);
		tx.SetFont("regular");
		tx.SetColor(Color.red);
		tx.SetWrapping(true, 1.75f, TextAlignmentOptions.Left);
		texts.Add(tx);
		//black
		black = new Instance(0, 0);
		Image.Set(black, "black");
		Image.SetScale(black, 12);
		Image.SetAlpha(black, 0.75f);
		Position.SetDepth(black, defaultDepth + 4);
		//I want default null values for this class
		shop = null;
		dojo = null;
		productId = "not_set";
		tapjoyId = "not_set";
	}
	//set text and image (spr is new, spr2 is existing)
	public void SetContents(string title, string descr, string descr2, SpriteResource spr, SpriteResource spr2) {
		texts[0].SetText(title);
		texts[1].SetText(descr);
		texts[2].SetText(descr2);
		Instance img;
		// spr is shown at the top, at y 256.
		if (spr != null) {
			img = new Instance(0, 256);
			Image.Set(img, spr);
			Position.SetDepth(img, defaultDepth);
			images.Add(img);
		}
		if (spr2 != null) {
			//display new item
			img = new Instance(0, 135);
			Image.Set(img, spr2);
			Position.SetDepth(img, defaultDepth);
			images.Add(img);
			if (dojo != null) {
				Position.Set(img, 0, 182);
			}
		} else if (shop != null) {
			//display items
			for (int i = 0; i < 3; i++) {
				// Without spr2 the shop shows its first three items at x -128, 0 and 128.
				img = new Instance(-128 + (128 * i), 135);
				Image.Set(img, (RouletteItem.sprites[(int)Shop.items[i]]));
				Position.SetDepth(img, defaultDepth);
				images.Add(img);
			}
		}
		Debug.Log("purchase popup productId: " + productId);
		//update the text on "ok" with the price
		UpdateButtonText("ok", 0, "OK\n(" + main.iapManager.GetPriceString(productId) + ")");
	}
	public override void Load(string fileName, bool animate = true) {
		if (uiBuilder.Load(fileName)) {
			uiBuilder.Build(animate);
		} else {
			Debug.Log("Could not load Purchase Popup UI");
		}
	}
	public override void DoAction(string action, int param = 0) {
		switch (action) {
			//purchase the item
			case "ok":
				// The Shop is flagged before the purchase request and the Dojo after it; in both
				// cases the reward runs only in the purchase callback.
				Clear();
				if (shop != null) {
					//shop needs to flag it immediately
					shop.DidPurchase();
					//purchase the item
					main.iapManager.Purchase(productId, () => {
						//refresh the ui
						game.GoToRoom(new Shop(game));
						//play sound
						game.audioPlayer.Play(AudioPlayer.SE.LevelUp);
						//tapjoy event
						game.tapjoyAgent.TrackEvent("ショップ", "永続アイテム購入", tapjoyId, null, 1);
					});
				} else if (dojo != null) {
					main.iapManager.Purchase(productId, () => {
						// The dojo gains 10 levels only in the purchase callback.
						dojo.LevelUp(10);
					});
					dojo.DidPurchase();

				} else {
					Debug.Log("shop/dojo not set");
				}
				break;
			//close the popup
			case "cancel":
				Clear();
				break;
		}
	}
	public override void Clear() {
		base.Clear();
		game.ui.sub = null;
		popup.Destroy();
		foreach (UITextPro t in texts) {
			t.Destroy();
		}
		texts.Clear();
		foreach (Instance i in images) {
			i.Destroy();
		}
		images.Clear();
		black.Destroy();
	}
}
