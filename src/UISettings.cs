/*
 * Settings popup over the title room: music and sound toggles, language cycling, review, purchase
 * restore, a contact mail and a follow link. The constructor hides the title's ad and Clear shows
 * it again. Update eases the panel in and, whenever language differs from the last value drawn,
 * reloads the fonts and texts of every button and text element, so "change_language" only writes
 * the new language and the redraw follows on the next frame. Closing saves settings, and if the
 * language changed the title rebuilds its UI.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;

public class UISettings : UI {
	/// <summary>
	/// Indexed by the integer value of the language, so its order has to follow Game.LanguageCodes.
	/// </summary>
	public static List<string> languageNames = new List<string>() {"japanese", "english", "korean", "trad_chinese", "simp_chinese", "spanish"};
	Title title;
	Game.LanguageCodes startLanguage;
	UITextPro textLang;
	UITextPro textLang2;
	/// <summary>
	/// Starts at -1 so the first Update always fills in the texts.
	/// </summary>
	int prevLanguage;
	int maxLanguage;
	float t;
	float uiY;
	float uiPrevY;
	string supportCode;
	Popup popup;
	Instance black;
	public UISettings(Main main, Game game) : base(main, game) {
		uiBuilder = new UIBuilder(game, this);
		baseFolder = string.Empty;
		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();
		defaultDepth = -60;
		//defaults
		t = 0;
		uiY = 0;
		uiPrevY = 0;
		supportCode = game.DecryptedUserId();
		startLanguage = language;
		prevLanguage = -1;
		// Highest valid language index, used to wrap language cycling.
		maxLanguage = Enum.GetNames(typeof(Game.LanguageCodes)).Length - 1;
		//texts
		textLang = new UITextPro(this, 0, 216, string.Empty, string.Empty);
		textLang2 = new UITextPro(this, 0, 184, string.Empty, string.Empty, (int)game.deviceLanguage);
		textLang.SetFont("regular");
		textLang2.SetFont("regular");
		//popup box
		popup = new Popup(game, -320, 620, 320, -470, defaultDepth + 1);
		//background gray
		black = new Instance(0, 0);
		Image.Set(black, "black");
		Image.SetScale(black, 12);
		Image.SetAlpha(black, 0.75f);
		Position.SetDepth(black, defaultDepth + 4);
		//hide ad to easier maneuver around
		title = (Title)game.currentRoom;
		title.HideAd();
	}
	public override void Load(string fileName, bool animate = true) {
		if (uiBuilder.Load(fileName)) {
			uiBuilder.Build(animate);
		} else {
			Debug.Log("Could not load Settings UI");
		}
		//set sound buttons
		SetSoundButtons();
	}
	public override void Update() {
		base.Update();
		t += 0.1f;
		uiPrevY = uiY;
		// t grows by 0.1 per frame; only the change since the last frame is applied, so every
		// element ends up moved by the curve's total offset.
		uiY = Utils.Berp(0, 16, t);
		Move(0, uiY - uiPrevY);
		popup.Move(0, uiY - uiPrevY);
		textLang.Move(0, uiY - uiPrevY);
		textLang2.Move(0, uiY - uiPrevY);
		int intLanguage = (int)language;
		if (prevLanguage != intLanguage) {
			//update text
			textLang.ReloadFont();
			textLang.SetText(game.textLoader.Get("lang_" + languageNames[intLanguage]));
			// The second line shows the language's name in the device language.
			textLang2.SetText("( " + game.textLoader.Get("lang_" + languageNames[intLanguage], game.deviceLanguage) + " )");
			foreach (UIElement e in uiElements) {
				if (e is UIButton) {
					var button = (UIButton)e;
					button.ReloadFont();
					button.UpdateText(game.textLoader.Get(button.textId));
				} else if (e is UITextPro) {
					var text = (UITextPro)e;
					text.ReloadFont();
					if (text.tag.Equals("support_code")) {
						// The support code line keeps the decrypted user id after its label.
						text.SetText(game.textLoader.Get("support_code") + "  " + supportCode);
					} else {
						text.SetText(game.textLoader.Get(text.textId));
					}
				}
			}
			prevLanguage = intLanguage;
		}
	}
	public override void DoAction(string action, int param = 0) {
		switch (action) {
			//open Twitter
			case "twitter":
				//open URL
				Application.OpenURL("https://twitter.com/intent/follow?screen_name=example_account");
				break;
			case "toggle_music":
				game.saveDataManager.saveData.music = !game.saveDataManager.saveData.music;
				SetSoundButtons();
				game.audioPlayer.musicOn = game.saveDataManager.saveData.music;
				game.audioPlayer.StopMusic(0);
				// musicOn is updated before the title track is stopped and replayed.
				game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_TITLE), true, 0);
				break;
			case "toggle_sound":
				game.saveDataManager.saveData.sound = !game.saveDataManager.saveData.sound;
				SetSoundButtons();
				game.audioPlayer.soundOn = game.saveDataManager.saveData.sound;
				//play sound to show it works
				if (game.audioPlayer.soundOn) {
					game.audioPlayer.Play(AudioPlayer.SE.Tap);
				}
				break;
			case "change_language":
				//clamp between 0 & maxLanguage
				int intLanguage = (int)game.language + param;
				if (intLanguage < 0) {
					intLanguage = maxLanguage;
				}else if (intLanguage > maxLanguage) {
					intLanguage = 0;
				}
				//update language
				language = (Game.LanguageCodes)intLanguage;
				game.language = language;
				game.ui.language = language;
				game.saveDataManager.SetLanguage(language);
				break;
			case "write_review":
				game.tapjoyAgent.TrackEvent("レビュー", "レビュー遷移", "オプション", null, 1);
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					Application.OpenURL("https://itunes.apple.com/app/horuhoru/id0000000000?action=write-review");
				} else {
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
				}
				break;
			case "restore_iap":
				//restore non-consumable purchases (should restore every non-consumable, when this is called)
				main.iapManager.RestoreIAP();
				break;
			case "contact":
				string subject = game.textLoader.Get("game_title");
				// The blank lines leave room for the user's message above the device details.
				string body = "\n\n----------以下の内容はそのままで----------\n\n";
				body += "Support Code  : " + game.DecryptedUserId() + "\n";
				body += "Device        : " + SystemInfo.deviceModel + "\n";
				body += "OS            : " + SystemInfo.operatingSystem + "\n";
				body += "Ver           : " + Application.version + "\n";
				body += "Language      : " + Application.systemLanguage.ToString() + "\n";
				// Both parts are escaped so newlines and non-ASCII text survive inside the mailto
				// address.
				subject = Uri.EscapeDataString(subject);
				body = Uri.EscapeDataString(body);
				Application.OpenURL("mailto:support@mail.example?subject=" + subject + "&body=" + body);
				break;
			case "close_settings":
				// Saving here stores the music and sound toggles, which change only in memory.
				game.saveDataManager.Save();
				Clear();
				break;
		}
	}
	/// <summary>
	/// Sets each toggle button to type 2 and chooses its sprite from the saved state; runs after
	/// the layout is built and after each toggle.
	/// </summary>
	private void SetSoundButtons() {
		foreach (UIElement e in uiElements) {
			if (e is UIButton) {
				var button = (UIButton)e;
				switch (button.action) {
					case "toggle_music":
						button.buttonType = 2;
						if (game.saveDataManager.saveData.music) {
							button.SetSprite(GetSprite("UI/Settings/op_bgm"));
						} else {
							button.SetSprite(GetSprite("UI/Settings/op_bgm2"));
						}
						break;
					case "toggle_sound":
						button.buttonType = 2;
						if (game.saveDataManager.saveData.sound) {
							button.SetSprite(GetSprite("UI/Settings/op_se"));
						} else {
							button.SetSprite(GetSprite("UI/Settings/op_se2"));
						}
						break;
				}
			}
		}
	}
	public override void Clear() {
		base.Clear();
		textLang.Destroy();
		textLang2.Destroy();
		popup.Destroy();
		black.Destroy();
		game.ui.sub = null;
		//detect changes
		if (language != startLanguage) {
			//change title badge
			title.animateUI = true;
			title.RemoveBadges();
			title.SetUI();
			title.HideThoughtBubble();
		}
		//show ad again
		title.ShowAd();
	}
}
