/*
 * Loads localized strings from the "horuhoru_text" data text. Get scans the items in order and
 * returns the chosen language's field from the first item with a matching id. GetRandom gathers
 * one run of matching items and picks one at random. An unknown id returns "<id?>", and a language
 * without a case returns a lang-not-found marker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TextLoader : Loader {

	[Serializable]
	class TextData {
		public List<TextObject> items;
	}

	[Serializable]
	class TextObject {
		public string id;
		public string tag;
		public string ja, en, ko, t_ch, s_ch, sp;
	}
	
	TextData textData;

	List<string> texts;
	
	public TextLoader (Game game) : base(game) {
		textData = null;
		texts = new List<string>();
	}
	
	public override void Load () {
		string content = GetData("horuhoru_text");
		content.Replace("\\n", "\n");
		textData = JsonUtility.FromJson<TextData>(content);
	}

//Public Methods

	public string Get(string id) {
		return Get(id, game.language);
	}

	public string Get(string id, Game.LanguageCodes lang) {
		// An empty id returns an empty string without scanning.
		if (id.Equals(string.Empty))
			return string.Empty;
		
		foreach (TextObject to in textData.items) {
			if (to.id.Equals(id)) {
				switch (lang) {
					case Game.LanguageCodes.Japanese:
						return to.ja;
					case Game.LanguageCodes.English:
						return to.en;
					case Game.LanguageCodes.Korean:
						return to.ko;
					case Game.LanguageCodes.TraditionalChinese:
						return to.t_ch;
					case Game.LanguageCodes.SimplifiedChinese:
						return to.s_ch;
					// Any language code without a case above lands here.
					default:
						return "<lang not found: " + id + ">";
				}
			}
		}
		return "<" + id + "?>";
	}

	public string GetRandom(string id) {
		// The shared buffer is cleared at the start of every call.
		texts.Clear();
		foreach (TextObject to in textData.items) {
			if (to.id.Equals(id)) {
				switch (game.language) {
					case Game.LanguageCodes.Japanese:
						texts.Add(to.ja);
						break;
					case Game.LanguageCodes.English:
						texts.Add(to.en);
						break;
					case Game.LanguageCodes.Korean:
						texts.Add(to.ko);
						break;
					case Game.LanguageCodes.TraditionalChinese:
						texts.Add(to.t_ch);
						break;
					case Game.LanguageCodes.SimplifiedChinese:
						texts.Add(to.s_ch);
						break;
					default:
						return "<lang not found: " + id + ">";
				}
			} else if (texts.Count > 0) {
				break;
			}
		}
		if (texts.Count > 0) {
			// The integer Range excludes its upper bound, so every collected entry has the same
			// chance of being picked.
			int index = UnityEngine.Random.Range(0, texts.Count);
			return texts[index];
		}
		return "<" + id + "?>";
	}
}
