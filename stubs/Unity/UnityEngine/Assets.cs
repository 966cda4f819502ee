// Stand-in for the Unity engine (UnityEngine): assets, renderers, camera and audio. No art ships, so
// every asset but text is a blank placeholder named by its path.
using System;
using System.IO;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text;
		public override string ToString() { return text; }
	}

	/// <summary>A blank sprite: 100 x 100 pixels, named by its path.</summary>
	public class Sprite : Object {
		public Rect rect = new Rect(0, 0, 100, 100);
	}

	public class Material : Object { }

	public class AudioClip : Object { }

	public static class Resources {
		/// <summary>The Resources folder copied beside the build output.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Text from Resources/&lt;path&gt;.json (null when missing); anything else a placeholder.</summary>
		public static T Load<T>(string path) where T : Object, new() {
			if (typeof(T) == typeof(TextAsset)) {
				string file = Path.Combine(root, path + ".json");
				if (!File.Exists(file)) return null;
				return new TextAsset { name = path, text = File.ReadAllText(file) } as T;
			}
			return new T { name = path };
		}

		public static void UnloadAsset(Object asset) {
			if ((object)asset != null) asset.destroyed = true;
		}
	}

	/// <summary>The downloaded asset bundle cache: there are no bundles here, so it is always clear.</summary>
	public static class Caching {
		public static bool ClearCache() { return true; }
	}

	public class Renderer : Component {
		public Material material;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5;
		public Color backgroundColor;
		public Rect rect = new Rect(0, 0, 1, 1);

		/// <summary>The first live camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (Camera cam in FindObjectsOfType<Camera>()) {
					if (cam.gameObject.tag == "MainCamera") return cam;
				}
				return null;
			}
		}
	}

	/// <summary>Keeps what is played; there is no sound device.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float panStereo;
		public bool isPlaying { get; private set; }
		public bool paused { get; private set; }

		public void Play() { isPlaying = true; paused = false; }
		public void Stop() { isPlaying = false; paused = false; }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
		public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
		public void PlayOneShot(AudioClip shot) { }
	}
}

namespace UnityEngine.Sprites {
	public static class DataUtility {
		/// <summary>Placeholder sprites have no transparent padding.</summary>
		public static Vector4 GetPadding(Sprite sprite) { return new Vector4(0, 0, 0, 0); }
	}
}
