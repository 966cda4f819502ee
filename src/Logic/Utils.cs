using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Logic {
	/// <summary>
	/// Timing, easing and small helpers. main must be set before any wait is started, since the
	/// coroutines run on it.
	/// </summary>
	public static class Utils {

		public static Main main { private get; set; }

		/// <summary>
		/// Runs the action after s seconds of scaled time.
		/// </summary>
		public static Coroutine WaitUntilAction(float s, Action action) {
			return main.StartCoroutine(WaitUntilAction_(new WaitForSeconds(s), action));
		}

		/// <summary>
		/// Runs the action after s seconds of real time, also while Time.timeScale is 0. Always
		/// deferred, even for 0 seconds.
		/// </summary>
		public static Coroutine WaitUntilActionInRealtime(float s, Action action) {
			return main.StartCoroutine(WaitUntilAction_(new WaitForSecondsRealtime(s), action));
		}

		private static IEnumerator WaitUntilAction_(object wait, Action action) {
			yield return wait;
			action();
		}

		/// <summary>
		/// Accepts null, a finished or a running coroutine; returns null for the caller to store.
		/// </summary>
		public static Coroutine StopCoroutines(Coroutine coroutine) {
			if (coroutine != null) {
				main.StopCoroutine(coroutine);
			}
			return null;
		}

		public static void RepeatAction(int n, Action action) {
			for (int i = 0; i < n; i++) {
				action();
			}
		}

		/// <summary>
		/// Eases from a to b, overshooting and settling back; t is clamped to 0..1.
		/// </summary>
		public static float Berp(float from, float to, float t) {
			t = Mathf.Clamp01(t);
			t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + (1.2f * (1f - t)));
			return from + (to - from) * t;
		}

		public static T PickOne<T>(params T[] items) {
			return items[UnityEngine.Random.Range(0, items.Length)];
		}

		public static string ReplaceFirst(string str, string find, string replace) {
			int pos = str.IndexOf(find, StringComparison.Ordinal);
			if (pos < 0) {
				return str;
			}
			return str.Substring(0, pos) + replace + str.Substring(pos + find.Length);
		}

		/// <summary>
		/// "540e1d" gives the colour with red 0x54, green 0x0e and blue 0x1d, fully opaque.
		/// </summary>
		public static Color HexToColor(string hex) {
			int rgb = Convert.ToInt32(hex, 16);
			return new Color(((rgb >> 16) & 0xff) / 255f, ((rgb >> 8) & 0xff) / 255f, (rgb & 0xff) / 255f, 1f);
		}

		/// <summary>
		/// Shuffles the list in place.
		/// </summary>
		public static void Shuffle<T>(this List<T> list) {
			for (int i = list.Count - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
		}
	}
}
