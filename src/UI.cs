/*
 * Holds one screen's UI elements built from a named JSON layout, routes touches to its buttons,
 * and carries out button actions that switch rooms, load or unload resources, or open a sub UI.
 * Load clears the current elements and has UIBuilder rebuild them, and each built element
 * registers back through AddElement and, when it needs per-frame updates, AddUpdateElement.
 * Pressed, Pressing and Released convert screen coordinates to world space and hit-test the
 * registered buttons. Sprites come from a static list that GetSprite fills lazily.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Logic;

public class UI {
	public Game game;
	/// <summary>
	/// At most one sub UI is open at a time; CreateSubUI does nothing while this is set, so the sub
	/// must reset it when it closes.
	/// </summary>
	public UI sub;

	public string baseFolder;

	/// <summary>
	/// Base depth for this UI's layer; the main UI uses -40 and the pause overlay -60.
	/// </summary>
	public float defaultDepth;

	public Game.LanguageCodes language;

	/// <summary>
	/// Set true at the end of Load even when the layout file was not found, and false by Clear.
	/// </summary>
	public bool loaded;

	protected Main main;
	protected UIBuilder uiBuilder;

	protected string endAction;

	/// <summary>
	/// Every registered element, in build order; Pressing hit-tests buttons in this order, so where
	/// rects overlap the first listed button wins.
	/// </summary>
	protected List<UIElement> uiElements;
	/// <summary>
	/// Elements whose Update runs each frame: text and gauges hidden for their tween-in, and the
	/// text and gauges kept running by Hide.
	/// </summary>
	protected List<UIElement> uiElementsToUpdate;

	/// <summary>
	/// Raised through CountStartTween; while above zero Pressed ignores touches. Clear resets it to
	/// zero.
	/// </summary>
	protected int startTweensActive;

	/// <summary>
	/// When false, Pressed and Released return null unless a button is highlighted.
	/// </summary>
	protected bool active;

	/// <summary>
	/// While set, Pressed and Released hit-test only this button, whether the UI is active or not.
	/// </summary>
	protected UIButton highlightedButton;

	/// <summary>
	/// Gauge cached by UpdateGauge; Load drops it so the next layout is searched again.
	/// </summary>
	private UIGauge gauge;

	/// <summary>
	/// Static, so all UI instances share it, and each UI constructor, including a sub UI's through
	/// base(...), replaces it with a fresh list whose sprites load again on demand.
	/// </summary>
	private static List<Resource> sprites;

	public UI(Main main, Game game) {
		this.main = main;
		this.game = game;

		language = game.language;

		uiBuilder = new UIBuilder(game, this);
		// Working directory with images and data
		baseFolder = string.Empty;

		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();

		defaultDepth = -40f;

		sprites = new List<Resource>();
		// Paths are stored with a "UI/" prefix; the first entry must stay "default_image" because
		// GetSprite falls back to index 0.
		AddResource("default_image",
					"button_play", "button_play2", "button_play3",
					"button_zukan", "button_zukan2", "button_zukan3",
					"button_shop", "button_shop2", "button_shop3",
					"button_settings", "button_settings2", "button_settings3",
					"button_pause", "button_pause2",
					"coins",
					"timer_base", "timer_clock", "time_gauge_mid", "time_gauge_end",
					"underline_level", "underline_place", "underline_meters",
					"title_board",

					"btn_close", "btn_close2",

					"pos_btn_horu", "pos_btn_horu2",
					"pos_btn_yameru", "pos_btn_yameru2",

					"pu_btn_next", "pu_btn_next2",

					"re_btn_review", "re_btn_review2", "re_btn_no", "re_btn_no2",

					"Settings/op_base",
					"Settings/op_line",
					"Settings/op_bgm", "Settings/op_bgm2",
					"Settings/op_se", "Settings/op_se2",
					"Settings/op_btn_review", "Settings/op_btn_review2",
					"Settings/op_btn_hkgn", "Settings/op_btn_hkgn2",
					"Settings/op_btn_contact", "Settings/op_btn_twitter", "Settings/op_btn_twitter2",

					"Reference/btn_midashi", "Reference/btn_midashi2",
					"Reference/o_triangle_l", "Reference/o_triangle_l2", "Reference/o_triangle_l3",
					"Reference/o_triangle_r", "Reference/o_triangle_r2", "Reference/o_triangle_r3",

					"HaniwaCutIn/c_base_hnw",
					"HaniwaCutIn/c_boad",
					"HaniwaCutIn/c_btn_ok", "HaniwaCutIn/c_btn_ok2", "HaniwaCutIn/c_btn_ok3",
					"HaniwaCutIn/c_btn_share", "HaniwaCutIn/c_btn_share2", "HaniwaCutIn/c_btn_share3",
					"HaniwaCutIn/c_cloud",
					"HaniwaCutIn/c_culip",
					"HaniwaCutIn/c_cyou",
					"HaniwaCutIn/c_ef1",
					"HaniwaCutIn/c_ef2",
					"HaniwaCutIn/c_husen",
					"HaniwaCutIn/c_kouka1",
					"HaniwaCutIn/c_kouka2",
					"HaniwaCutIn/c_kouka3",
					"HaniwaCutIn/c_kusa",
					"HaniwaCutIn/c_l1",
					"HaniwaCutIn/c_l2",
					"HaniwaCutIn/c_memo",
					"HaniwaCutIn/c_star",
					"HaniwaCutIn/c_sun",

					"Shop/d2_btn_clear", "Shop/d2_btn_clear2",
					"Shop/d2_btn_lock", "Shop/d2_btn_lock2",
					"Shop/d_btn_1up", "Shop/d_btn_1up2", "Shop/d_btn_1up3",
					"Shop/d_btn_10up", "Shop/d_btn_10up2", "Shop/d_btn_10up3",
					"Shop/t_btn_item", "Shop/t_btn_item2", "Shop/t_btn_item3",
					"Shop/t_btn_set", "Shop/t_btn_set2", "Shop/t_btn_set3",

					"r_btn_onemore", "r_btn_onemore2"

			);
		// Store default sprite to be used when no other sprite is found.
		sprites[0].sprite = new SpriteResource(sprites[0].path);

		sub = null;
		startTweensActive = 0;
		active = true;
		highlightedButton = null;
	}

	/// <summary>
	/// Iterates uiElementsToUpdate directly, so an element's Update must not add to or remove from
	/// that list during the loop, or the enumerator throws.
	/// </summary>
	public virtual void Update() {
		foreach (UIElement element in uiElementsToUpdate) {
			element.Update();
		}
	}

	/// <summary>
	/// Each name becomes a Resource at "UI/" + name with no sprite created yet.
	/// </summary>
	private void AddResource(params string[] fileNames) {
		for (int i = 0; i < fileNames.Length; i++)
			sprites.Add(new Resource("UI/" + fileNames[i]));
	}

	/// <summary>
	/// Clearing first destroys the previous layout's elements; if the file cannot be loaded the UI
	/// stays empty. The gauge cache is dropped afterward because it would point at a destroyed
	/// element.
	/// </summary>
	public virtual void Load(string fileName, bool animate = true) {
		Clear();

		if (uiBuilder.Load(fileName)) {
			uiBuilder.Build(animate);
		}

		ClearGauge();

		loaded = true;
	}

	/// <summary>
	/// Creates the sub UI for the code but loads no layout; callers follow with sub.Load. An
	/// unknown code only logs and leaves sub null. param is passed only to the haniwa cut-in.
	/// </summary>
	public void CreateSubUI(string code, int param = 0) {
		if (sub != null)
			return;

		switch (code) {
		case "haniwa_cut_in":
			sub = new UIHaniwaCutIn(main, game, param);
			break;
		case "settings":
			sub = new UISettings(main, game);
			break;
		case "pause":
			sub = new UIStagePaused(main, game);
			break;
		case "popup":
			sub = new UIPopup(main, game);
			break;
		case "push_notification":
			sub = new UIPushNotification(main, game);
			break;
		case "review_request":
			sub = new UIReviewRequest(main, game);
			break;
		case "purchase":
			sub = new UIPurchasePopup(main, game);
			break;
		case "error":
			sub = new UIErrorPopup(main, game);
			break;
		default:
			Debug.Log("unknown sub ui");
			break;
		}
	}

	public void AddElement(UIElement element) {
		uiElements.Add(element);
	}

	public void RemoveElement(UIElement element) {
		uiElements.Remove(element);
	}

	/// <summary>
	/// Returns the first text element whose tag matches, or null.
	/// </summary>
	public UITextPro GetTextElement(string tag) {
		foreach (UIElement element in uiElements) {
			if (element is UITextPro) {
				UITextPro uiText = (UITextPro)element;
				if (uiText.tag.Equals(tag))
					return uiText;
			}
		}
		return null;
	}

	/// <summary>
	/// Compares against the element's full image path, so callers pass the path without "UI/", e.g.
	/// "coins" finds an element whose path is "UI/coins".
	/// </summary>
	public UIElement GetElement(string imagePath) {
		foreach (UIElement element in uiElements) {
			if (element.GetImagePath().Equals("UI/" + imagePath))
				return element;
		}
		return null;
	}

	public void AddUpdateElement(UIElement element) {
		uiElementsToUpdate.Add(element);
	}

	public void RemoveUpdateElement(UIElement element) {
		uiElementsToUpdate.Remove(element);
	}

	/// <summary>
	/// Linear search by full path; a sprite is created on first request and reused afterward. A
	/// path not in the list returns the default sprite created in the constructor rather than null.
	/// </summary>
	public SpriteResource GetSprite(string imagePath) {
		foreach (Resource resource in sprites) {
			if (resource.path.Equals(imagePath)) {
				if (resource.sprite == null) {
					resource.sprite = new SpriteResource(resource.path);
				}
				return resource.sprite;
			}
		}
		return sprites[0].sprite;
	}

	/// <summary>
	/// Returns null while start tweens are still counted. A hit button gets Press and is returned;
	/// null means nothing was hit.
	/// </summary>
	public UIButton Pressed(float x, float y) {
		if (startTweensActive > 0)
			return null;
		// An inactive UI still accepts input for a highlighted button, which Pressing then tests
		// alone.
		if (!active && highlightedButton == null)
			return null;

		UIButton button = Pressing(x, y, highlightedButton);
		if (button != null)
			button.Press();
		return button;
	}

	/// <summary>
	/// Unlike Pressed, does not check startTweensActive.
	/// </summary>
	public UIButton Released(float x, float y) {
		if (!active && highlightedButton == null)
			return null;

		UIButton button = Pressing(x, y, highlightedButton);
		if (button != null) {
			button.Release();
			// Releasing the highlighted button ends the highlight state without calling
			// Unhighlight.
			if (highlightedButton == button)
				highlightedButton = null;
		}
		// Every button, hit or not, gets Reset after any release.
		foreach (UIElement element in uiElements) {
			if (element is UIButton) {
				UIButton uiButton = (UIButton)element;
				uiButton.Reset();
			}
		}
		return button;
	}

	/// <summary>
	/// With no button given, returns the first button in uiElements whose rect holds the converted
	/// point; with one, tests only that button. Returns null on a miss.
	/// </summary>
	public UIButton Pressing(float x, float y, UIButton button = null) {
		if (button == null) {
			foreach (UIElement element in uiElements) {
				if (element is UIButton) {
					if (element.PointInRect(GetMouseX(x), GetMouseY(y)))
						return (UIButton)element;
				}
			}
		} else {
			if (button.PointInRect(GetMouseX(x), GetMouseY(y)))
				return button;
		}
		return null;
	}

	/// <summary>
	/// Scales a screen pixel x by view width over screen width, then shifts so the screen center
	/// maps to Cam.X. E.g. a view width of 10f on a 1000-pixel screen with Cam.X 0 maps pixel 750
	/// to 7.5 - 5 = 2.5.
	/// </summary>
	public float GetMouseX(float x) {
		x *= View.width / UnityEngine.Screen.width;
		x -= View.width * 0.5f - Cam.X;
		return x;
	}

	/// <summary>
	/// Same conversion as GetMouseX on the y axis with View.height and Cam.Y; the value is not
	/// inverted.
	/// </summary>
	public float GetMouseY(float y) {
		y *= View.height / UnityEngine.Screen.height;
		y -= View.height * 0.5f - Cam.Y;
		return y;
	}

	public Main GetMain() {
		return main;
	}

	/// <summary>
	/// Shifts every element by the same offset.
	/// </summary>
	public void Move(float x, float y) {
		foreach (UIElement element in uiElements) {
			element.Move(x, y);
		}
	}

	/// <summary>
	/// Changes only the first text element with the tag; an empty font keeps the current one, and
	/// no match does nothing.
	/// </summary>
	public void UpdateText(string tag, string str, string font = "") {
		foreach (UIElement element in uiElements) {
			if (element is UITextPro) {
				UITextPro uiText = (UITextPro)element;
				if (uiText.tag.Equals(tag)) {
					uiText.SetText(str);
					if (!font.Equals(string.Empty))
						uiText.SetFont(font);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Buttons are identified by action plus actionParam and only the first match changes. Unlike
	/// UpdateText, a null font also counts as no change.
	/// </summary>
	public void UpdateButtonText(string action, int param, string str, string font = "") {
		foreach (UIElement element in uiElements) {
			if (element is UIButton) {
				UIButton uiButton = (UIButton)element;
				if (uiButton.action.Equals(action) && uiButton.actionParam == param) {
					uiButton.UpdateText(str);
					if (!string.IsNullOrEmpty(font))
						uiButton.UpdateTextFont(font);
					return;
				}
			}
		}
	}

	/// <summary>
	/// The first call finds and caches the gauge, and every call resizes it. The cache keeps its tag
	/// until ClearGauge.
	/// </summary>
	public void UpdateGauge(string tag, float size) {
		if (gauge == null) {
			foreach (UIElement element in uiElements) {
				if (element is UIGauge) {
					UIGauge uiGauge = (UIGauge)element;
					if (uiGauge.tag.Equals(tag)) {
						gauge = uiGauge;
						break;
					}
				}
			}
		}
		// If no gauge has the tag, nothing is resized and the search repeats on the next call.
		if (gauge != null) {
			gauge.SetSize(size);
		}
	}

	public void ClearGauge() {
		gauge = null;
	}

	/// <summary>
	/// Builds a new list on each call, in element order.
	/// </summary>
	public List<UISkillButton> GetSkillButtons() {
		List<UISkillButton> uiSkillButtons = new List<UISkillButton>();
		foreach (UIElement element in uiElements) {
			if (element is UISkillButton) {
				uiSkillButtons.Add((UISkillButton)element);
			}
		}
		return uiSkillButtons;
	}

	/// <summary>
	/// Only the first button matching action and actionParam is enabled or disabled.
	/// </summary>
	public void EnableButton(string action, int actionParam, bool enable, string spriteDisabledPath = "") {
		foreach (UIElement element in uiElements) {
			if (element is UIButton) {
				UIButton uiButton = (UIButton)element;
				if (uiButton.action.Equals(action) && uiButton.actionParam == actionParam) {
					uiButton.Enable(enable, spriteDisabledPath);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets the UI active, then highlights the first button matching action and actionParam at the
	/// given depth, so input reaches only that button. No match leaves any earlier highlight in
	/// place.
	/// </summary>
	public void HighlightButton(string action, int actionParam, float depth) {
		SetActive(true);

		foreach (UIElement element in uiElements) {
			if (element is UIButton) {
				UIButton uiButton = (UIButton)element;
				if (uiButton.action.Equals(action) && uiButton.actionParam == actionParam) {
					uiButton.Highlight(depth);
					highlightedButton = uiButton;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when no button is highlighted.
	/// </summary>
	public void UnHighlightButton() {
		if (highlightedButton != null) {
			highlightedButton.Unhighlight();
			highlightedButton = null;
		}
	}

	/// <summary>
	/// Puts every element at one depth and its text one unit less, e.g. depth -60 gives text at
	/// -61.
	/// </summary>
	public void ForceElementsDepth(float depth) {
		UITextPro text;
		foreach (UIElement element in uiElements) {
			element.depth = depth;
			Position.SetDepth(element, depth);
			text = element.Text();
			if (text != null)
				text.SetDepth(depth - 1f);
		}
	}

	/// <summary>
	/// A negative count lowers the total; Pressed stays blocked while it is above zero.
	/// </summary>
	public void CountStartTween(int count) {
		startTweensActive += count;
	}

	/// <summary>
	/// Runs the action string of a pressed button; subclasses override it. Unlisted actions do
	/// nothing. Several cases cast game.currentRoom to the room type they expect, which throws if
	/// another room is current.
	/// </summary>
	public virtual void DoAction(string action, int param = 0) {
		switch (action) {
		case "pause_game":
			game.Pause(true);
			// If a sub UI is already open, CreateSubUI keeps it and the pause layout is loaded
			// into that sub.
			CreateSubUI("pause");
			sub.Load("ui_stage_paused");
			break;
		case "enter_stage":
			if (game.tutorial.HasStarted())
				game.tutorial.NextMessage();

			// Other screens' resources are released before the stage's are loaded.
			SpineInstance.Unload();

			game.resourceLoader.UnloadReference();
			game.resourceLoader.UnloadRecords();
			game.resourceLoader.UnloadDojoEtc();
			game.resourceLoader.UnloadRoulette();
			game.resourceLoader.LoadStage();

			// Hide rather than Clear lets the title elements play their disappear, with text and
			// gauges kept updating meanwhile.
			Hide();

			Title title = (Title)game.currentRoom;
			title.StartStage();
			break;
		case "enter_dojo":
			if (game.tutorial.HasStarted())
				game.tutorial.NextMessage();
			// A user is registered on entering the dojo without a user id.
			if (game.UserId.Equals(string.Empty))
				game.RegisterUser();

			Clear();
			game.resourceLoader.LoadDojo();

			// Goes to the carpenter instead of the dojo when the next area can be unlocked and the
			// Shopping2 tutorial is done.
			if (game.GetNextAreaUnlockable(false) && game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Shopping2)) {
				game.resourceLoader.LoadCarpenter();
				game.GoToRoom(new Carpenter(game));
			} else
				game.GoToRoom(new Dojo(game, true));
			break;
		case "view_dojo":
			Clear();
			game.GoToRoom(new Dojo(game, false));
			break;
		case "view_shop":
			Clear();
			game.GoToRoom(new Shop(game));
			break;
		case "view_carpenter":
			Clear();
			game.resourceLoader.LoadCarpenter();
			game.GoToRoom(new Carpenter(game));
			break;
		case "level_up":
			Dojo dojo = (Dojo)game.currentRoom;
			// param 1 levels up once, 10 opens the purchase popup, and any other value only logs.
			switch (param) {
			case 1:
			{
				if (game.tutorial.HasStarted()) {
					game.tutorial.NextMessage();
					game.tutorial.Wait(60);
					UnHighlightButton();

					game.tapjoyAgent.TrackEvent("チュートリアル", "レベルアップ", 1);
				}

				dojo.LevelUp(param);
			}
			break;
			case 10: {
				dojo.ShowPurchasePopup();
			}
			break;
			default:
				Debug.Log("No level up x " + param + " available");
				break;
			}
			break;
		case "enter_reference":
			Clear();
			game.resourceLoader.LoadReference();
			game.GoToRoom(new Reference(game, true));
			break;
		case "view_reference":
			Clear();
			game.GoToRoom(new Reference(game, false));
			break;
		case "quit_to_title":
			// Leaving to the title during the tutorial marks the Shopping scene complete and
			// saves.
			if (game.tutorial.HasStarted()) {
				game.tutorial.NextMessage();

				game.saveDataManager.CompletedTutorial(Tutorial.Scenes.Shopping);
				game.saveDataManager.Save();
			}

			Clear();
			game.GoToRoom(new Title(game));
			break;
		case "view_records":
			Clear();
			game.resourceLoader.LoadRecords();
			game.GoToRoom(new Records(game));
			break;
		case "view_settings":
			CreateSubUI("settings");
			// iPhone builds load a separate settings layout.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				sub.Load("ui_settings_ios");
			} else {
				sub.Load("ui_settings");
			}

			// After loading, the twitter button's text is scaled to 0.75 on both axes.
			foreach (UIElement element in sub.uiElements) {
				if (element is UIButton) {
					UIButton button = (UIButton)element;
					if (button.action.Equals("twitter")) {
						UITextPro text = button.Text();
						text.SetScale(0.75f, 0.75f);
					}
				}
			}
			break;
		case "use_skill":
			Stage stage = (Stage)game.currentRoom;
			stage.UseSkill(param);
			break;
		case "swipe_reference":
			Reference reference = (Reference)game.currentRoom;
			reference.Scroll(param);
			break;
		case "swipe_records":
			Records records = (Records)game.currentRoom;
			records.Scroll(param);
			break;
		case "roulette_ok":
			Title title2 = (Title)game.currentRoom;
			title2.CloseRoulette();
			break;
		case "roulette_one_more_spin":
			Title title3 = (Title)game.currentRoom;
			title3.SpinRouletteOnceMore();
			break;
		case "unlock_next_area": {
			if (game.tutorial.HasStarted()) {
				game.tutorial.ClearFocus();
				game.tutorial.NextMessage();

				game.saveDataManager.CompletedTutorial(Tutorial.Scenes.UnlockNextArea);
				game.saveDataManager.Save();

				game.tapjoyAgent.TrackEvent("チュートリアル", "はじめての増築", 1);
			}

			// The cost of the next area is checked, then CurrentArea is incremented, so the later
			// GetUnlockCost(CurrentArea) charges that same amount. E.g. in area 2 with enough
			// coins for area 3, CurrentArea becomes 3 and area 3's cost is consumed.
			if (game.Coins >= game.stageLoader.GetUnlockCost(game.CurrentArea + 1)) {
				game.CurrentArea++;
				Debug.Log("Unlock area " + game.CurrentArea);


				game.audioPlayer.StopMusic();
				// Areas up to 4 play unlock sound A, later areas B.
				if (game.CurrentArea <= 4) {
					game.audioPlayer.Play(AudioPlayer.SE.CarpenterUnlockNextAreaA);
				} else {
					game.audioPlayer.Play(AudioPlayer.SE.CarpenterUnlockNextAreaB);
				}

				game.saveDataManager.ConsumeCoins(game.stageLoader.GetUnlockCost(game.CurrentArea));

				// A new area starts with zero plays and a stratum record of 1.
				game.saveDataManager.saveData.areaPlays = 0;
				game.saveDataManager.saveData.stratumRecord = 1;
				game.saveDataManager.Save();

				if (game.currentRoom is Carpenter) {
					Carpenter carpenter = (Carpenter)game.currentRoom;
					carpenter.UpdateUI();
				}

				// Input is disabled while a white instance at depth -95, scaled 12 times, fades
				// from alpha 0 toward 1.
				SetActive(false);
				Logic.Instance white = new Logic.Instance(0f, 0f);
				Image.Set(white, "white");
				Image.SetScale(white, 12f, 12f);
				Image.SetAlpha(white, 0f);
				Position.SetDepth(white, -95f);
				Coroutine tween = Image.TweenToAlpha(white, 1f, 0.05f);

				// After the wait the fade stops, the main UI is cleared, input comes back and the
				// title loads; title music starts 1.5 later only if the title is still the current
				// room.
				Utils.WaitUntilAction(3, () => {
					Utils.StopCoroutines(tween);
					white.Destroy();

					game.ui.Clear();
					SetActive(true);
					game.resourceLoader.LoadTitle();
					game.GoToRoom(new Title(game, true));

					game.audioPlayer.StopMusic();
					game.audioPlayer.Play(AudioPlayer.SE.CarpenterUnlockNextArea2);
					Utils.WaitUntilAction(1.5f, () => {
						if (game.currentRoom is Title)
							game.audioPlayer.Play(game.resourceLoader.GetAudio(ResourceLoader.MUSIC_TITLE), true);
					});
				});
			} else {
				Debug.Log("[this code should not be reached] Not enough coins to unlock area " + (game.CurrentArea + 1));
			}
		}
		break;
		case "buy_item": {
			// param 0, 1 and 2 map to store_item_1 to store_item_3; other values log and open
			// nothing. E.g. param 1 shows the popup with "store_item_2", "2" and "1".
			string storeAction = string.Empty;
			switch (param) {
			case 0:
				storeAction = "store_item_1";
				break;
			case 1:
				storeAction = "store_item_2";
				break;
			case 2:
				storeAction = "store_item_3";
				break;
			default:
				Debug.Log("ERROR: No such item (" + param + ")");
				break;
			}

			if (storeAction != string.Empty) {
				((Shop)game.currentRoom).ShowPopup(param, storeAction, (param + 1).ToString(), param.ToString());
			}
		}
		break;
		// The set purchase uses index -1 and "all" for both text arguments.
		case "buy_item_set": {
			((Shop)game.currentRoom).ShowPopup(-1, "store_item_set", "all", "all");
		}
		break;
		case "debug_levelup":
			// Adds param and clamps to 1..MAX_PLAYER_LEVEL, e.g. level 3 with param -5 becomes 1.
			game.PlayerLevel = Mathf.Clamp(game.PlayerLevel + param, 1, Game.MAX_PLAYER_LEVEL);
			UpdateText("playerlevel", game.textLoader.Get("level_abbreviation") + game.PlayerLevel + " !!");
			break;
		case "debug_gradeup":
			// Same clamp for the area, between 1 and MAX_AREAS.
			game.CurrentArea = Mathf.Clamp(game.CurrentArea + param, 1, Game.MAX_AREAS);
			UpdateText("grade", "現在エリア　" + game.CurrentArea);
			break;
		}
	}

	/// <summary>
	/// Walks from the end; elements stay registered until Clear.
	/// </summary>
	public void Hide() {
		for (int i = uiElements.Count - 1; i >= 0; i--) {
			if (uiElements[i] is UITextPro || uiElements[i] is UIGauge) {
				uiElementsToUpdate.Add(uiElements[i]);
			}
			uiElements[i].Disappear();
		}
	}

	/// <summary>
	/// Destroys elements from the last one back and empties both lists, resetting loaded and the
	/// tween counter. The gauge cache is left to ClearGauge.
	/// </summary>
	public virtual void Clear() {
		for (int i = uiElements.Count - 1; i >= 0; i--) {
			uiElements[i].Destroy();
		}
		uiElements.Clear();
		uiElementsToUpdate.Clear();
		startTweensActive = 0;
		loaded = false;
	}

	public void SetActive(bool active) {
		this.active = active;
	}

	public bool IsActive() {
		return active;
	}
}
