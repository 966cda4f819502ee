// Stand-in for SocialConnector (the native share sheet): there is no share sheet here, so Share
// prints what would be shared.
using UnityEngine;

namespace SocialConnector {
	public class SocialConnector {
		public static void Share(string text, string url, string textureUrl) {
			Debug.Log("Share: " + text + (string.IsNullOrEmpty(url) ? "" : " " + url) + " [" + textureUrl + "]");
		}
	}
}
