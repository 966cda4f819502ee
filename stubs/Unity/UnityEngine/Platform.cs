// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, logging, JSON and
// web requests, answered from this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;

namespace UnityEngine {
	public static class Time {
		public static float timeScale = 1f;
		public static float deltaTime = 1f / 30f;
		public static float unscaledDeltaTime { get { return 1f / 30f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float fixedUnscaledDeltaTime { get { return 0.02f; } }
	}

	public static class Input {
		private static bool held, wasHeld;
		public static Vector3 mousePosition { get; private set; }

		internal static void SetTouch(bool touching, Vector3 position) {
			wasHeld = held;
			held = touching;
			if (touching || wasHeld) mousePosition = position;
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 750 by 1334 here, where Unity reports the device's screen.
		/// </summary>
		public static int width { get { return 750; } }
		public static int height { get { return 1334; } }
		public static float dpi { get { return 320; } }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public enum SystemLanguage { Chinese, English, Japanese, Korean, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application {
		public static int targetFrameRate;
		/// <summary>
		/// Always "1.0" here; Unity returns the version set for the build.
		/// </summary>
		public static string version { get { return "1.0"; } }

		/// <summary>From the setting UNITY_PERSISTENT_DATA_PATH, else a folder of this user's.</summary>
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>The machine's (LinuxPlayer here) unless the setting UNITY_PLATFORM names another.</summary>
		public static RuntimePlatform platform {
			get {
				RuntimePlatform p;
				if (Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out p)) return p;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>From the machine's locale.</summary>
		public static SystemLanguage systemLanguage {
			get {
				CultureInfo c = CultureInfo.CurrentUICulture;
				switch (c.TwoLetterISOLanguageName) {
					case "ja": return SystemLanguage.Japanese;
					case "ko": return SystemLanguage.Korean;
					case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					case "en": case "iv": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// Only logs the address here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class SystemInfo {
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
	}

	public static class Debug {
		/// <summary>
		/// Writes to standard output, the same stream the host writes its screen reports to,
		/// whereas the Unity player writes to its log.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>Hands on to System.Text.Json with fields included and names exact.</summary>
	public static class JsonUtility {
		/// <summary>
		/// Public properties are serialized here as well, which Unity's JsonUtility does not do.
		/// </summary>
		private static JsonSerializerOptions options = new JsonSerializerOptions {
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FillMissing } },
		};

		/// <summary>Empty text gives null; a missing field of a class type or list comes out empty, as in Unity.</summary>
		public static T FromJson<T>(string json) {
			if (string.IsNullOrEmpty(json)) return default(T);
			return JsonSerializer.Deserialize<T>(json, options);
		}

		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

		private static void FillMissing(JsonTypeInfo info) {
			if (info.Kind != JsonTypeInfoKind.Object || info.CreateObject == null) return;
			Func<object> create = info.CreateObject;
			info.CreateObject = () => {
				object o = create();
				foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
					Type t = f.FieldType;
					if (f.GetValue(o) != null || t == typeof(string) || !t.IsClass || t.IsArray) continue;
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsDefined(typeof(SerializableAttribute), false))
						f.SetValue(o, Activator.CreateInstance(t));
				}
				return o;
			};
		}
	}

	/// <summary>A real HTTP GET with the headers given; done when answered.</summary>
	public class WWW : CustomYieldInstruction {
		private static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private Task<HttpResponseMessage> request;
		private string body, failure;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			// postData is ignored and the request is always a GET; Unity's WWW sends a POST when
			// it is given post data.
			HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, url);
			foreach (KeyValuePair<string, string> h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
			try {
				request = client.SendAsync(message);
			} catch (Exception e) {
				request = Task.FromException<HttpResponseMessage>(e);
			}
			System.Threading.Interlocked.Increment(ref inFlight);
			request.ContinueWith(t => System.Threading.Interlocked.Decrement(ref inFlight));
		}

		/// <summary>Requests not yet answered: while there are any, frames take their real 1/30 s.</summary>
		internal static int inFlight;

		public override bool keepWaiting { get { return !request.IsCompleted; } }

		public string text { get { Finish(); return body; } }
		public string error { get { Finish(); return failure; } }

		private void Finish() {
			if (body != null || failure != null) return;
			try {
				HttpResponseMessage response = request.Result;
				body = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				body = string.Empty;
				failure = e.GetBaseException().Message;
			}
		}
	}

	/// <summary>A plain device stand-in: answers the display metrics the game asks for from Screen.</summary>
	public class AndroidJavaObject {
		public AndroidJavaObject(string className, params object[] args) { }
		/// <summary>
		/// Nothing is called in Java here, unlike Unity: whatever the method, Call returns a new,
		/// empty AndroidJavaObject.
		/// </summary>
		public T Call<T>(string method, params object[] args) where T : class { return new AndroidJavaObject(method) as T; }
		public void Call(string method, params object[] args) { }
		public T Get<T>(string field) { return field == "xdpi" || field == "ydpi" ? (T)(object)Screen.dpi : default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string field) where T : class { return new AndroidJavaObject(field) as T; }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager { }
}

namespace UnityEngine.Networking {
	public static class UnityWebRequest { }
}

namespace UnityEngine.UI {
	public class Graphic { }
}
