/*
 * Base for data loaders: keeps the game reference, lets subclasses override Load, and reads
 * Resources/Data text through GetData, which logs and returns an empty string when the asset is
 * missing.
 */
using UnityEngine;

public class Loader {

	protected Game game;

	public Loader (Game game) {
		this.game = game;
	}

	protected string GetData(string name) {
		string str = string.Empty;
		TextAsset textAsset = Resources.Load<TextAsset>("Data/" + name);
		if (textAsset == null) {
			Debug.Log("Could not load " + name + " data");
		} else {
			str = textAsset.ToString();
		}
		return str;
	}

	public virtual void Load() {}
}
