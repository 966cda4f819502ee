// Stand-in for TextMesh Pro (TMPro): a text component that holds what is set on it. There is no
// renderer, so its bounds are worked out plainly from the text and the font size.
using UnityEngine;

namespace TMPro {
	/// <summary>A font asset; no glyphs ship, so it is a blank placeholder named by its path.</summary>
	public class TMP_FontAsset : Object {
		public TMP_FontAsset() { }
		public TMP_FontAsset(string name) { this.name = name; }
	}

	public enum TextAlignmentOptions { TopLeft, Left, Center, Right, MidlineLeft }

	public enum TextOverflowModes { Overflow }

	public class TextMeshPro : MonoBehaviour {
		public string text = string.Empty;
		public TMP_FontAsset font;
		public Material fontMaterial;
		public float fontSize = 36;
		public Color color = Color.white;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
		public bool autoSizeTextContainer;
		public bool enableWordWrapping = true;
		public TextOverflowModes overflowMode = TextOverflowModes.Overflow;
		public float lineSpacing;

		/// <summary>
		/// Local bounds of the text, centred on the object: an em is fontSize / 10 world units, a
		/// wide (CJK) character takes one em and any other half an em; each line is one em high. Empty text has no size.
		/// </summary>
		public Bounds bounds {
			get {
				if (string.IsNullOrEmpty(text)) return new Bounds(Vector3.zero, Vector3.zero);
				string[] lines = text.Split('\n');
				float em = fontSize * 0.1f;
				float widest = 0;
				foreach (string line in lines) {
					float w = 0;
					foreach (char c in line) w += c >= '\u1100' ? em : em * 0.5f;
					if (w > widest) widest = w;
				}
				return new Bounds(Vector3.zero, new Vector3(widest, lines.Length * em, 0));
			}
		}

		/// <summary>The bounds are worked out whenever they are read, so there is nothing to rebuild.</summary>
		public void ForceMeshUpdate() { }
	}
}
