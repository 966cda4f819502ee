/*
 * Sets up a shop screen: a scaled background, price labels from iapManager, sold-out buttons for
 * toys already in the save data, and a sparkle effect on the set button while nothing has been
 * bought. ShowPopup opens a purchase popup after a 0.25 s delay. DidPurchase starts a processing
 * phase that Update polls until iapManager reports it has finished, then removes the loading
 * spinner.
 */
using UnityEngine;
using System.Collections.Generic;

using Logic;

public class Shop : Room {
	/// <summary>
	/// Button index order: ShowPopup's param indexes this array to choose the item sprite.
	/// </summary>
	public static RouletteItem.Types[] items = {
		RouletteItem.Types.SkipMovie,
		RouletteItem.Types.HalfCoolDownTime,
		RouletteItem.Types.AutomaticDigFaster
	};
	
	private List <Instance> instances;
	private bool processingPurchase;
	private int timeoutCounter;
	private Coroutine popupTween;
	private LoadingSpinner spinner;
	
	private SpineInstance kirakiraEffect;
	
	public Shop (Game game) : base (game) {
		instances = new List <Instance>();
		Instance background = new Instance (0, 0);
		Image.Set (background, game.resourceLoader.GetSprite (ResourceLoader.SHOP_BACKGROUND));
		// Scales the background by 1.334.
		Image.SetScale (background, 1334f / 1000f);
		instances.Add (background);
		
		processingPurchase = false;
		timeoutCounter = 0;
		spinner = null;
		popupTween = null;
		
        game.ui.Load ("ui_shop", true);
        UITextPro textElement = game.ui.GetTextElement ("title");
        textElement.SetFont ("regular");
        textElement.ScaleToWidth (200);
        
        game.ui.UpdateButtonText("buy_item", 0, game.main.iapManager.GetPriceString("store_item_1"), string.Empty);
		game.ui.UpdateButtonText("buy_item", 1, game.main.iapManager.GetPriceString("store_item_2"), string.Empty);
		game.ui.UpdateButtonText("buy_item", 2, game.main.iapManager.GetPriceString("store_item_3"), string.Empty);
		
		game.ui.UpdateButtonText("buy_item_set", 0, game.main.iapManager.GetPriceString("store_item_set"), string.Empty);
		
		kirakiraEffect = null;
		
		if (game.saveDataManager.saveData.purchasedToys.Contains(RouletteItem.Types.SkipMovie)) {
			game.ui.EnableButton ("buy_item", 0, false, "Shop/t_btn_item3");
			game.ui.UpdateButtonText("buy_item", 0, game.textLoader.Get ("sold_out"), string.Empty);
		}
		if (game.saveDataManager.saveData.purchasedToys.Contains(RouletteItem.Types.HalfCoolDownTime)) {
			game.ui.EnableButton ("buy_item", 1, false, "Shop/t_btn_item3");
			game.ui.UpdateButtonText("buy_item", 1, game.textLoader.Get ("sold_out"), string.Empty);
		}
		if (game.saveDataManager.saveData.purchasedToys.Contains(RouletteItem.Types.AutomaticDigFaster)) {
			game.ui.EnableButton ("buy_item", 2, false, "Shop/t_btn_item3");
			game.ui.UpdateButtonText("buy_item", 2, game.textLoader.Get ("sold_out"), string.Empty);
		}
		
		// The set is marked sold out as soon as any single toy is owned, and the sparkle is
		// created only when none are.
		if (game.saveDataManager.saveData.purchasedToys.Count > 0) {
			game.ui.EnableButton ("buy_item_set", 0, false, "Shop/t_btn_set3");
			game.ui.UpdateButtonText("buy_item_set", 0, game.textLoader.Get ("sold_out"), string.Empty);
		} else {
			kirakiraEffect = new SpineInstance (0, -500, 0, 0, "ef_set", "ef_set");
		}
	}
	
	override public void Update() {
		if (spinner != null) {
			spinner.Update();
		}
		
		if (processingPurchase) {
			timeoutCounter ++;
			// Counts Update calls. After 900, Finish is called on every frame until
			// StillProcessing returns false.
			if (timeoutCounter > 900) {
				game.main.iapManager.Finish ();
			}
			
			processingPurchase = game.main.iapManager.StillProcessing();
			if (processingPurchase == false) {
				if (spinner != null) {
					spinner.Destroy();
					spinner = null;
				}
			}
		}
	}
	
	public void ShowPopup (int param, string productId, string num, string tapjoyId) {
		// Cancels any pending popup so that only the latest request opens.
		if (popupTween != null) {
			popupTween = Logic.Utils.StopCoroutines (popupTween);
		}
		
		popupTween = Logic.Utils.WaitUntilAction(0.25f, delegate() {
			// Skipped when another sub UI is already open.
			if (game.ui.sub == null) {
				game.ui.CreateSubUI ("purchase");
				game.ui.sub.Load ("ui_purchase", true);
				UIPurchasePopup purchasePopup = (UIPurchasePopup)game.ui.sub;
				purchasePopup.shop = this;
				purchasePopup.productId = productId;
				purchasePopup.tapjoyId = tapjoyId;
				
				string title;
				string description;
				
				// "all" selects the set texts. Otherwise num forms the key, e.g. "2" gives
				// "shop_item2_name".
				if (num.Equals ("all")) {
					title = game.textLoader.Get ("shop_itemset_title");
					description = game.textLoader.Get ("popup_purchase_set_description");
				} else {
					title = game.textLoader.Get ("shop_item" + num + "_name");
					description = game.textLoader.Get ("shop_item" + num + "_description");
				}
				
				SpriteResource sprite = null;
				// A negative param leaves the popup without an item sprite. Otherwise the item
				// type's enum value indexes RouletteItem.sprites.
				if (param >= 0) {
					sprite = RouletteItem.sprites[((int)items[param])];
				}
				
				purchasePopup.SetContents (
					title,
					description,
					game.textLoader.Get ("popup_purchase_can_restore"),
					game.resourceLoader.GetSprite (ResourceLoader.POPUP_ITEM_HEADER),
					sprite
				);
			}
		});
	}
	
	/// <summary>
	/// Resets the timeout and shows a spinner that stays until Update sees the purchase finish.
	/// </summary>
	public void DidPurchase () {
		processingPurchase = true;
		timeoutCounter = 0;
		spinner = new LoadingSpinner (game);
	}
	
	override public void Destroy() {
		foreach (Instance i in instances) {
			i.Destroy ();
		}
		instances.Clear ();
		
		// Stops a pending popup so it cannot open after the room is gone.
		if (popupTween != null) {
			popupTween = Logic.Utils.StopCoroutines (popupTween);
		}
		
		if (spinner != null) {
			spinner.Destroy();
		}
		
		if (kirakiraEffect != null) {
			kirakiraEffect.Destroy ();
		}
	}
}
