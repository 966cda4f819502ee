/*
 * Turns a named JSON layout into UI elements for one UI. Load reads the TextAsset at Resources
 * "UIData/<name>", caching found assets by name, and parses it with JsonUtility into UIData. Build
 * walks the parsed elements in order, creates a text, image, button, skill button or gauge for
 * each, places it relative to the camera, sets its hit rect and tweens, and registers it with the
 * owning UI. Build uses the layout from the latest successful Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Logic;

public class UIBuilder {
	private Game game;
	private UI ui;
	private UIData uiData;
	/// <summary>
	/// TextAssets keyed by layout name; a name that failed to load is not stored, so it is retried
	/// next time.
	/// </summary>
	private Dictionary<string, TextAsset> files;

	public UIBuilder(Game game, UI ui) {
		this.game = game;
		this.ui = ui;

		files = new Dictionary<string, TextAsset>();
	}

	/// <summary>
	/// Returns false when no asset exists, leaving uiData as the previous layout.
	/// </summary>
	public bool Load(string fileName) {
		TextAsset json;
		if (files.ContainsKey(fileName) && files.TryGetValue(fileName, out json)) {
			// do nothing
		} else {
			json = Resources.Load<TextAsset>("UIData/" + fileName);
			if (json != null)
				files.Add(fileName, json);
		}

		if (json == null) {
			Debug.Log("File " + fileName + " equals 'null'");
			return false;
		}

		string str = json.ToString();

		// Parsed again on every call, even for a cached asset, so each Build gets fresh element
		// records.
		uiData = JsonUtility.FromJson<UIData>(str);
		return true;
	}

	/// <summary>
	/// Elements are created in file order, which is also the order UI hit-tests buttons.
	/// </summary>
	public void Build(bool animate) {
		if (uiData == null) {
			Debug.Log("UI data equals 'null'");
			return;
		}


		UIElement temp = null;

		foreach (UIElementObject uiElementObj in uiData.elements) {
			temp = null;
			switch (uiElementObj.type) {
			case "text":
				// Left alignment shifts the text 50 right and right alignment 50 left; e.g. a
				// left-aligned text at x 100 lands at Cam.X + 150.
				float textOffset = 0;
				switch (uiElementObj.text_alignment) {
				case "left":
					textOffset = 50;
					break;
				case "right":
					textOffset = -50;
					break;
				default:
					break;
				}
				// Layout y is subtracted from Cam.Y, so a larger y gives a smaller world y.
				temp = new UITextPro(ui,
									 Cam.X + uiElementObj.x + textOffset,
									 Cam.Y - uiElementObj.y,
									 uiElementObj.text_tag,
									 game.textLoader.Get(uiElementObj.text));
				UITextPro tempText = (UITextPro)temp;
				tempText.Align(uiElementObj.text_alignment);
				tempText.textId = uiElementObj.text;
				switch (uiElementObj.text_size) {
				case "S":
					tempText.SetSize(UITextPro.fontSizes.Small);
					break;
				case "M":
					tempText.SetSize(UITextPro.fontSizes.Medium);
					break;
				case "L":
					tempText.SetSize(UITextPro.fontSizes.Large);
					break;
				default:
					break;
				}
				// White or a missing color keeps the text's default; any other value is read as
				// hex.
				switch (uiElementObj.text_color) {
				case "black":
					tempText.SetColor(Color.black);
					break;
				case "white":
				case null:
					break;
				default:
					tempText.SetColor(Utils.HexToColor(uiElementObj.text_color));
					break;
				}

				if (uiElementObj.text_outline > 0) {
					tempText.SetOutline(true);
				}

				if (uiElementObj.text_tag.Equals("description")) {
					// Description texts wrap to (x2 - x1) / 232, e.g. x1 40 and x2 504 give 2.
					tempText.SetWrapping(true, (uiElementObj.x2 - uiElementObj.x1) / 232f, TMPro.TextAlignmentOptions.TopLeft);
				}
				break;
			case "image":
				temp = new UIImage(ui,
								   Cam.X + uiElementObj.x,
								   Cam.Y - uiElementObj.y,
								   uiElementObj.depth);
				temp.SetSprite(ui.GetSprite("UI/" + ui.baseFolder + uiElementObj.sprite));
				break;
			case "button":
				temp = new UIButton(ui,
									Cam.X + uiElementObj.x,
									Cam.Y - uiElementObj.y,
									uiElementObj.depth,
									uiElementObj.text);
				UIButton tempButton = (UIButton)temp;
				// action_param is stored as a float and truncated toward zero, so 1.9 becomes 1.
				tempButton.SetAction(uiElementObj.action, (int)uiElementObj.action_param);
				tempButton.SetSprite(ui.GetSprite("UI/" + ui.baseFolder + uiElementObj.sprite),
									 ui.GetSprite("UI/" + ui.baseFolder + uiElementObj.sprite_pressing));
				float textOffset2 = 0;
				switch (uiElementObj.text_alignment) {
				case "left":
					textOffset2 = 50;
					break;
				case "right":
					textOffset2 = -50;
					break;
				default:
					break;
				}
				tempButton.SetText(game.textLoader.Get(uiElementObj.text),
								   uiElementObj.text_x + textOffset2,
								   -uiElementObj.text_y,
								   UITextPro.fontSizes.Medium);

				// The play, reference and shop button texts mark the button as type 1.
				if (uiElementObj.text.Equals("button_play") ||
					uiElementObj.text.Equals("button_reference") ||
					uiElementObj.text.Equals("button_shop")) {

					tempButton.buttonType = 1;
				}

				UITextPro bText = temp.Text();
				if (bText != null) {
					bText.Align(uiElementObj.text_alignment);
					switch (uiElementObj.text_size) {
					case "S":
						bText.SetSize(UITextPro.fontSizes.Small);
						break;
					case "M":
						bText.SetSize(UITextPro.fontSizes.Medium);
						break;
					case "L":
						bText.SetSize(UITextPro.fontSizes.Large);
						break;
					default:
						break;
					}
				}
				break;
			case "skill_button":
				// Skill buttons get no sprite or text setup here; Init runs after their action is
				// set.
				temp = new UISkillButton(game,
										 ui,
										 Cam.X + uiElementObj.x,
										 Cam.Y - uiElementObj.y,
										 uiElementObj.depth,
										 uiElementObj.text);
				UISkillButton sButton = (UISkillButton)temp;
				sButton.SetAction(uiElementObj.action, (int)uiElementObj.action_param);
				sButton.Init();
				break;
			case "gauge":
				temp = new UIGauge(ui,
								   Cam.X + uiElementObj.x,
								   Cam.Y - uiElementObj.y,
								   uiElementObj.depth,
								   uiElementObj.text_tag);
				UIGauge gauge = (UIGauge)temp;
				gauge.SetSprite(ui.GetSprite("UI/" + ui.baseFolder + uiElementObj.sprite),
								ui.GetSprite("UI/" + ui.baseFolder + uiElementObj.sub_image));
				break;
			default:
				Debug.Log("Cannot find type " + uiElementObj.type);
				break;
			}

			if (temp != null) {
				temp.SetRect(uiElementObj.x1, uiElementObj.y1, uiElementObj.w, uiElementObj.h);

				// Only when animating do text and gauges start hidden and join the update list
				// before the tween-in starts.
				if (animate && uiElementObj.tween_in != "none") {
					if (temp is UITextPro) {
						((UITextPro)temp).SetVisible(false);
						ui.AddUpdateElement(temp);
					} else if (temp is UIGauge) {
						((UIGauge)temp).SetVisible(false);
						ui.AddUpdateElement(temp);
					}

					temp.TweenIn(uiElementObj.tween_in,
								 uiElementObj.ease_in,
								 uiElementObj.ease_in_speed,
								 uiElementObj.in_start_a,
								 uiElementObj.in_start_b,
								 uiElementObj.in_end_a,
								 uiElementObj.in_end_b,
								 uiElementObj.tween_in_wait);
				}
				// The tween-out is set whether or not this build animates.
				if (uiElementObj.tween_out != "none") {
					temp.SetTweenOut(uiElementObj.tween_out,
									 uiElementObj.ease_out,
									 uiElementObj.ease_out_speed,
									 uiElementObj.out_start_a,
									 uiElementObj.out_start_b,
									 uiElementObj.out_end_a,
									 uiElementObj.out_end_b,
									 uiElementObj.tween_out_wait);
				}
				ui.AddElement(temp);
			}


		}
	}


	[Serializable]
	class UIData
	{
		public List<UIElementObject> elements;
	}

	/// <summary>
	/// One flat record for every element type; each type reads only the fields it needs. Field
	/// names must match the layout's JSON keys for JsonUtility.
	/// </summary>
	[Serializable]
	class UIElementObject
	{
		public string type;

		public float x;
		public float y;
		public float x1;
		public float y1;
		public float x2;
		public float y2;

		public float w;
		public float h;

		public float depth;

		public string text;
		public string text_alignment;
		public string text_tag;
		public string text_color;
		public string text_size;
		public float text_x;
		public float text_y;
		public float text_outline;

		public string action;
		public float action_param;

		public string sprite;
		public string sprite_pressing;

		public string sub_image;

		public string tween_in;
		public string tween_out;
		public string ease_in;
		public string ease_out;
		public float ease_in_speed;
		public float ease_out_speed;
		public float in_start_a;
		public float in_start_b;
		public float in_end_a;
		public float in_end_b;
		public float out_start_a;
		public float out_start_b;
		public float out_end_a;
		public float out_end_b;
		public float tween_in_wait;
		public float tween_out_wait;
	}
}
