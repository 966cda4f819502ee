/*
 * Pairs a path under Resources/Images with its sprite, loaded at construction, and GetAsset
 * returns that sprite as a UnityEngine.Object.
 */
using UnityEngine;

namespace Logic {
	public class SpriteResource {

		public Sprite sprite = null;
		public string imagePath = null;

		public SpriteResource(string imagePath) {
			this.imagePath = imagePath;
			this.sprite = Resources.Load<Sprite>("Images/" + imagePath);
		}

		public Object GetAsset() {
			return sprite;
		}
	}
}
