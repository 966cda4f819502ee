/*
 * Runs the level-up shop. Coins buy one level, and a purchase path grants levels without coins.
 * LevelUp raises the level, applies skill unlocks, collects haniwa coin-up bonuses passed on the
 * way, and queues popups for them; ShowPopup, HidePopup and Update then work through that queue
 * one popup at a time, with the entry at index 0 as the current one. Update also drives the fade
 * overlay, the tutorial (only while no fade is running), the bounce of the level text, and a timed
 * poll of the in-app purchase state that starts with DidPurchase. UpdateUI works out the next
 * level that brings a bonus and enables or disables the buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class Dojo : Room {
	/// <summary>
	/// A queued popup: code is "haniwa" or "skill", num is the haniwa or skill id, and
	/// param1/param2 hold the coin values that haniwa popups use.
	/// </summary>
	public struct PopupSettings {
		public string code;
		public int num;
		public int param1;
		public int param2;

		public PopupSettings(string code, int num, int param1 = 0, int param2 = 0) {
			this.code = code;
			this.num = num;
			this.param1 = param1;
			this.param2 = param2;
		}
	}

	private Instance black;
	private Instance bg;

	private Instance levelBase;

	private bool fade;
	/// <summary>
	/// fadeAlpha eases toward fadeAlphaTarget while fade is set; black is the full-screen overlay
	/// it tints.
	/// </summary>
	private float fadeAlpha;
	private float fadeAlphaTarget;

	private float levelTextScale;
	/// <summary>
	/// Animation time for the level text bounce; LevelUpEffect resets it to 0 and Update adds 0.2
	/// each frame.
	/// </summary>
	private float t;

	private Popup popup;
	/// <summary>
	/// Pending popups; index 0 is the one on screen and is removed by HidePopup.
	/// </summary>
	private List<PopupSettings> popups;

	private SpineInstance boy;
	private SpineInstance effect;

	private UITextPro levelText;

	private Coroutine levelUpEffectFinishedTween;
	private Coroutine purchasePopupTween;

	private bool processingPurchase;
	/// <summary>
	/// Counts Update calls since DidPurchase while a purchase is still processing.
	/// </summary>
	private int timeoutCounter;

	private LoadingSpinner spinner;

	public Dojo(Game game, bool fadeIn) : base(game) {
		Cam.SetPosition(0, 0);

		popups = new List<PopupSettings>();

		bg = new Instance(0, 0);
		Image.Set(bg, game.resourceLoader.GetSprite(ResourceLoader.DOJO_BACKGROUND));
		Image.SetScale(bg, 1.334f);

		levelBase = null;
		black = null;

		fade = false;
		fadeAlpha = 0;
		fadeAlphaTarget = 0;

		// Starting from alpha 1 with a target of 0 fades the room in from black.
		if(fadeIn) {
			FadeTo(0, 1);
		}

		boy = new SpineInstance(180, 207, 16, 0, "enji", "enji_taiki");

		effect = null;

		levelText = null;
		levelTextScale = 1f;
		t = 0;

		levelUpEffectFinishedTween = null;
		purchasePopupTween = null;

		spinner = null;

		game.ui.Load("ui_dojo");

		game.ui.UpdateButtonText("level_up", 10, game.main.iapManager.GetPriceString("store_levelup"));

		UITextPro title = game.ui.GetTextElement("title");
		title.SetFont("regular");
		title.ScaleToWidth(200);

		UpdateUI();

		if (!game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Shopping)) {
			// The shopping tutorial is skipped when the player can't afford the first level-up or
			// has already levelled past 1.
			if (game.Coins < game.GetLevelUpCost() || game.PlayerLevel > 1) { // Skip tutorial
				game.saveDataManager.CompletedTutorial(Tutorial.Scenes.Shopping);
				game.saveDataManager.Save();
			} else { // Go through tutorial
				game.tutorial.AddMessage("dojo_1", "dojo_2", "dojo_3");
				game.tutorial.Start();
			}
		}
	}

	public override void Update() {

		if(fade) {
			// The alpha is applied before easing, so the drawn value trails the computed one by
			// one frame.
			Image.SetAlpha(black, fadeAlpha);

			// Moves 15% of the remaining distance each frame; fading from 1 to 0 gives 0.85, then
			// about 0.72, and so on, ending once within 0.05 of the target.
			fadeAlpha = Mathf.Lerp(fadeAlpha, fadeAlphaTarget, 0.15f);

			if(Mathf.Abs(fadeAlpha - fadeAlphaTarget) < 0.05f) {

				// The overlay is removed only after fading out; a fade toward opacity leaves it in
				// place.
				if(fadeAlpha < 0.1f) {
					black.Destroy();
					black = null;
				}

				fade = false;
			}
		} else if (game.tutorial.IsReady()) {
			game.tutorial.Update();
		}

		if (popup != null) {
			popup.Update();

			if (popup.destroy) {
				// Destroy is called through the concrete popup type. Then the next queued popup,
				// if any, is shown and the UI is turned back on.
				if(popup is HaniwaCoinUpPopup) {
					((HaniwaCoinUpPopup)popup).Destroy();
				} else if (popup is SkillUpPopup) {
					((SkillUpPopup)popup).Destroy();
				}

				popup = null;

				if (popups.Count > 0) {
					game.ui.SetActive(true);
					ShowPopup();
				}
			}
		}

		if (levelText != null) {
			t += 0.2f;

			// With t advancing 0.2 per frame, the first seven frames (t from 0.2 to 1.4) follow
			// Utils.Berp from 0.75 to 2, and after that the scale eases back toward 1 by a quarter
			// of the gap each frame.
			if (t < 1.5f)
				levelTextScale = Utils.Berp(0.75f, 2f, t);
			else
				levelTextScale = Mathf.Lerp(levelTextScale, 1f, 0.25f);

			levelText.SetScale(levelTextScale, levelTextScale);
		}

		if(spinner != null) {
			spinner.Update();
		}

		if (processingPurchase) {
			timeoutCounter += 1;

			// After 900 updates the purchase manager is told to finish, so the StillProcessing
			// poll below can end.
			if (timeoutCounter > 15 * 60) { // Assume something went wrong, reset
				game.main.iapManager.Finish();
			}

			processingPurchase = game.main.iapManager.StillProcessing();

			// The spinner stays up exactly as long as the purchase manager reports it is still
			// processing.
			if(!processingPurchase && spinner != null){
				spinner.Destroy();
				spinner = null;

			}
		}
		
	}

	/// <summary>
	/// Begins the purchase wait: polling and the timeout run in Update until StillProcessing
	/// returns false.
	/// </summary>
	public void DidPurchase() {
		processingPurchase = true;
		timeoutCounter = 0;

		spinner = new LoadingSpinner(game);
	}

	/// <summary>
	/// When the overlay already exists, only the target changes and the fade continues from its
	/// current alpha; alphaStart is used only when the overlay is created.
	/// </summary>
	private void FadeTo(float alphaTarget, float alphaStart = 0) {
		fade = true;
		fadeAlphaTarget = alphaTarget;

		if(black == null) {
			black = new Instance(0, Cam.Y);
			Image.Set(black, "black");
			Image.SetScale(black, 12);
			Image.SetAlpha(black, alphaStart);
			Position.SetDepth(black, -50);

			fadeAlpha = alphaStart;
		}
	}

	public void UpdateUI() {
		game.ui.UpdateText("coins", string.Format("{0:n0}", game.Coins));
		game.ui.UpdateText("playerlevel", game.textLoader.Get("level_abbreviation") + game.PlayerLevel.ToString());

		// 1000 is the value meaning no bonus was found; any result above 999 is treated as "no
		// more bonuses".
		int nextBonusLevel = 1000;
		int bonusHaniwaId = 1;

		string text = string.Empty;

		List<int> unlockLevels;

		for(int i = 0; i < game.skillsLoader.GetSkillCount(); i++) {
			unlockLevels = game.skillsLoader.GetSkillUnlockLevels(i);

			for(int j = 0; j < unlockLevels.Count; j++) {
				// Looks for the lowest level above the current one at which a skill unlock index
				// not yet reached would apply. For example, at level 12, with a skill unlocking at
				// 15 and a haniwa bonus at 20, the next bonus is 15 and the skill text is shown.
				if (game.PlayerLevel < unlockLevels[j] && game.saveDataManager.saveData.skillLevels[i] <= j && unlockLevels[j] < nextBonusLevel) {
					nextBonusLevel = unlockLevels[j];

					if(j == 0) {
						text = "skill_unlocked";
					} else{
						text = "skill_leveled_up";
					}
				}
			}
		}

		List<int> haniwaIds = game.haniwaLoader.GetHaniwasOrdered();

		for(int i = 0; i < haniwaIds.Count; i++) {
			List<int> levels = game.haniwaLoader.GetHaniwaCoinUpLevels(haniwaIds[i]);

			for(int j = 0; j < levels.Count; j++) {
				// The comparison is strict, so on a level tie the skill text found earlier is kept
				// and the haniwa one does not replace it.
				if(game.PlayerLevel < levels[j] && levels[j] < nextBonusLevel) {
					nextBonusLevel = levels[j];
					text = "next_bonus_description_haniwa";
					bonusHaniwaId = haniwaIds[i];
				}
			}
		}

		if(nextBonusLevel > 999) {
			game.ui.UpdateText("next_playerlevel", string.Empty);
			game.ui.UpdateText("description", game.textLoader.Get("dojo_no_more_bonus"), "regular");

			if(levelBase != null)
				levelBase.Destroy();
		} else {
			game.ui.UpdateText("next_playerlevel", game.textLoader.Get("level_abbreviation") + nextBonusLevel.ToString());

			string haniwaName = game.textLoader.Get("reference_unknown");

			// The bonus haniwa's name is shown only once it has been collected; otherwise
			// "unknown" fills the %1 slot.
			if(game.saveDataManager.HaniwaCollected(bonusHaniwaId) > 0) {
				haniwaName = game.textLoader.Get("haniwa_name_" + game.haniwaLoader.GetHaniwaName(bonusHaniwaId));
			}

			game.ui.UpdateText("description", game.textLoader.Get(text).Replace("%1", haniwaName), "regular");

			if(levelBase == null) {
				levelBase = new Instance(-74, 210);
				Image.Set(levelBase, game.resourceLoader.GetSprite(ResourceLoader.DOJO_LEVEL_BASE));
				Position.SetDepth(levelBase, -1);
			}
		}

		int cost = game.GetLevelUpCost();
		game.ui.UpdateButtonText("level_up", 1, string.Format("{0:n0}", cost));

		// The single-level button is disabled when coins fall short of the cost or the level is
		// already at the maximum.
		if(game.Coins < cost || game.PlayerLevel >= Game.MAX_PLAYER_LEVEL)
			game.ui.EnableButton("level_up", 1, false, "Shop/d_btn_1up3");

		if(game.PlayerLevel >= 989)
			game.ui.EnableButton("level_up", 10, false, "Shop/d_btn_10up3");
	}

	/// <summary>
	/// param is the number of levels to add. Only param 1 costs coins; any other value uses a cost
	/// of 0, so the coin check always passes.
	/// </summary>
	public void LevelUp(int param) {
		int cost = 0;

		if(param == 1) {
			cost = game.GetLevelUpCost();
		}

		if(game.Coins >= cost) {
			game.audioPlayer.Play(AudioPlayer.SE.LevelUp);

			List<PopupSettings> p = new List<PopupSettings>();

			if (cost > 0) {
				game.saveDataManager.ConsumeCoins(cost);
			}

			// The previous level is kept so that the haniwa bonus loop can visit every level
			// crossed by a multi-level jump.
			int lastLevel = game.PlayerLevel;
			game.PlayerLevel += param;

			game.tapjoyAgent.TrackEvent("ショップ", "レベルアップ", param.ToString(), null, 1L);
			game.tapjoyAgent.SetUserLevel();

			List<int> unlockLevels;

			for(int i = 0; i < game.skillsLoader.GetSkillCount(); i++) {
				unlockLevels = game.skillsLoader.GetSkillUnlockLevels(i);

				for(int j = 0; j < unlockLevels.Count; j++) {
					// Every unlock index j that has been reached and whose saved skill level is at
					// most j raises the skill to j + 1 and queues one skill popup.
					if(game.PlayerLevel >= unlockLevels[j] && game.saveDataManager.saveData.skillLevels[i] <= j) {
						game.saveDataManager.SetSkillLevel(i, j + 1);


						p.Add(new PopupSettings("skill", i));
					}
				}
			}

			List<int> haniwaIds = game.haniwaLoader.GetHaniwasOrdered();

			// Goes through each newly reached level; a haniwa whose coin-up level list contains it
			// queues a popup carrying its reward at index k and its reward at -1.
			for(int i = lastLevel + 1; i <= game.PlayerLevel; i++) {
				for(int j = 0; j < haniwaIds.Count; j++) {
					List<int> levels = game.haniwaLoader.GetHaniwaCoinUpLevels(haniwaIds[j]);

					for(int k = 0; k < levels.Count; k++) {
						if(i == levels[k]) {
							p.Add(new PopupSettings("haniwa", haniwaIds[j], game.haniwaLoader.GetHaniwaReward(haniwaIds[j], k), game.haniwaLoader.GetHaniwaReward(haniwaIds[j], -1)));
						}
					}
				}
			}

			// Progress is saved before the UI refresh and the effects, so the new level and skills
			// are stored even if the room is left during the animations.
			game.saveDataManager.Save();

			UpdateUI();
			LevelUpEffect();
			ShowPopup(p);

		} else {
			UnityEngine.Debug.Log("not enough coins!");
		}
	}

	/// <summary>
	/// Stops any earlier finish timer and effect first, so rapid level-ups don't leave an old timer
	/// destroying the new effect.
	/// </summary>
	public void LevelUpEffect() {
		if (levelUpEffectFinishedTween != null) {
			levelUpEffectFinishedTween = Utils.StopCoroutines(levelUpEffectFinishedTween);
		}

		if (effect != null) {
			effect.Destroy();
			effect = null;
		}

		game.ui.SetActive(false);

		boy.Play("enji_guts", false, 0f);
		effect = new SpineInstance(boy.X, boy.Y + 64, 0f, 0f, "ef_lvup", "ef_lvup", false);
		levelText = game.ui.GetTextElement("playerlevel");

		t = 0;

		// The UI is disabled briefly to block repeated taps, and re-enabled after 0.2 unless a
		// tutorial has started in the meantime.
		Utils.WaitUntilAction(0.2f, () => {
			if (!game.tutorial.HasStarted())
				game.ui.SetActive(true);
		});

		// After one second the boy goes back to his idle loop and the level-up effect is removed.
		levelUpEffectFinishedTween = Utils.WaitUntilAction(1.0f, () => {
			boy.Play("enji_taiki", true, 0f);

			effect.Destroy();
			effect = null;
		});
	}

	/// <summary>
	/// Appends any new entries, then builds a popup for the entry at index 0; an unknown code
	/// leaves popup unchanged.
	/// </summary>
	public void ShowPopup(List<PopupSettings> list = null) {
		if (list != null) {
			popups.AddRange(list);
		}

		if (popups.Count > 0) {
			switch(popups[0].code) {
				case "haniwa":
					HaniwaCoinUpPopup hp = new HaniwaCoinUpPopup(game, popups[0].num, 0, 0, -275, 380, 275, -130, -60);
					hp.SetCoinValues(popups[0].param1, popups[0].param2);
					popup = hp;
					game.audioPlayer.Play(AudioPlayer.SE.Applause);
					break;

				case "skill":
					popup = new SkillUpPopup(game, popups[0].num, 0, 0, -275, 330, 275, -80, -60);
					game.audioPlayer.Play(AudioPlayer.SE.Applause);
					break;
			}
		}
	}

	/// <summary>
	/// Hides the current popup and dequeues it. The UI stays off while more popups remain, and
	/// Update shows the next one once this popup flags destroy.
	/// </summary>
	public void HidePopup() {
		popup.Hide();
		popups.RemoveAt(0);

		if(popups.Count > 0) {
			game.ui.SetActive(false);
		}
	}

	public void ShowPurchasePopup() {
		if (purchasePopupTween != null) {
			purchasePopupTween = Utils.StopCoroutines(purchasePopupTween);
		}

		// After a 0.25 second delay, a purchase sub-UI is opened only if no other sub-UI is open,
		// and it is linked back to this room with the level-up product id.
		purchasePopupTween = Utils.WaitUntilAction(0.25f, () => {
			if (game.ui.sub == null) {
				game.ui.CreateSubUI("purchase");
				game.ui.sub.Load("ui_purchase");

				UIPurchasePopup up = (UIPurchasePopup)game.ui.sub;
				up.dojo = this;
				up.productId = "store_levelup";
				up.SetContents(game.textLoader.Get("dojo_level_up_10"), game.textLoader.Get("popup_purchase_levelup_description"), game.textLoader.Get("popup_purchase_cannot_restore"), null,
					game.resourceLoader.GetSprite(ResourceLoader.POPUP_LEVELUP));
			}
		});
	}

	/// <summary>
	/// Releases the sprites, the animations, any running timers and the spinner.
	/// </summary>
	public override void Destroy() {
		bg.Destroy();

		if(black != null)
			black.Destroy();

		if(levelBase != null)
			levelBase.Destroy();

		boy.Destroy();

		if (levelUpEffectFinishedTween != null) {
			levelUpEffectFinishedTween = Utils.StopCoroutines(levelUpEffectFinishedTween);
		}

		if (purchasePopupTween != null) {
			purchasePopupTween = Utils.StopCoroutines(purchasePopupTween);
		}

		if (effect != null) {
			effect.Destroy();
			effect = null;
		}

		if(spinner != null){
			spinner.Destroy();
		}
	}
}
