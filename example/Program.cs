// Plays the Unity player's part: builds the scene the game expects, then runs frames at 30 a second
// with the commands read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program {
	const int FPS = 30;

	public static void Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Run(Console.In, Console.Out);
	}

	/// <summary>The scene: the main camera, the audio player and the game's start.</summary>
	public static void BuildScene() {
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		camera.transform.position = new Vector3(0, 0, -100);
		new GameObject("Audio").AddComponent<AudioPlayer>();
		// AddComponent runs Awake at once, so the audio player's Awake has already run when Main's
		// runs. Start for both waits for the first frame.
		new GameObject("Main").AddComponent<global::Main>();
	}

	public static void Run(TextReader input, TextWriter output) {
		BuildScene();
		string line;
		while ((line = input.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			// Every word after the command must parse as a number. A word that does not parse
			// throws and ends the run, and so does a command with too few numbers when it indexes
			// n.
			float[] n = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
			switch (words[0]) {
				case "wait": Frames(false, 0, 0, n[0]); break;
				// A tap is one touched frame followed by one released frame, so the game sees a
				// button-down on the first and a button-up on the second.
				case "tap": Frames(true, n[0], n[1], 1f / FPS); Frames(false, n[0], n[1], 1f / FPS); break;
				case "hold": Frames(true, n[0], n[1], n[2]); Frames(false, n[0], n[1], 1f / FPS); break;
				case "screen": Screen(output); break;
				case "pause": PlayerLoop.Broadcast("OnApplicationPause", true); break;
				case "resume": PlayerLoop.Broadcast("OnApplicationPause", false); break;
				// Returns here so the quit message is not sent a second time after the loop.
				case "quit": PlayerLoop.Broadcast("OnApplicationQuit"); return;
				default: output.WriteLine("unknown command: " + words[0]); break;
			}
		}
		PlayerLoop.Broadcast("OnApplicationQuit");
	}

	static void Frames(bool touching, float x, float y, float seconds) {
		// The frame count is rounded to whole frames and is never less than one: 0.1 s gives 3
		// frames, 0.01 s gives 0.3 and so 1, and 0 also gives 1.
		int frames = Math.Max(1, (int)Math.Round(seconds * FPS));
		for (int i = 0; i < frames; i++) PlayerLoop.Frame(touching, x, y);
	}

	/// <summary>What the camera shows, front to back, in screen pixels (origin bottom-left); then the music.</summary>
	static void Screen(TextWriter output) {
		Camera cam = Camera.main;
		// The product with the width comes before the division, so nothing is divided as integers:
		// with a half-height of 5, halfW is 5 * 750 / 1334, about 2.81.
		float halfH = cam.orthographicSize, halfW = halfH * UnityEngine.Screen.width / UnityEngine.Screen.height;
		Vector3 c = cam.transform.position;
		List<Tuple<float, string>> shown = new List<Tuple<float, string>>();
		// Maps a world position to whole screen pixels with the origin at the bottom-left. The
		// camera's centre lands on (375, 667), and a point halfW to its right lands on x 750.
		Func<Vector3, string> at = p => string.Format("({0:F0}, {1:F0})", (p.x - c.x) / halfW * UnityEngine.Screen.width / 2 + UnityEngine.Screen.width / 2, (p.y - c.y) / halfH * UnityEngine.Screen.height / 2 + UnityEngine.Screen.height / 2);
		foreach (SpriteRenderer r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()) {
			Vector3 p = r.transform.position, s = r.transform.localScale;
			// w and h are used as half-extents about the position: a sprite 200 pixels wide at
			// scale 1 or -1 gives w = 1 world unit.
			float w = r.sprite == null ? 0 : r.sprite.rect.width * 0.005f * Math.Abs(s.x), h = r.sprite == null ? 0 : r.sprite.rect.height * 0.005f * Math.Abs(s.y);
			// In view only where it overlaps the view by at least one screen pixel.
			float px = 2 * halfH / UnityEngine.Screen.height;
			if (r.sprite == null || r.color.a <= 0 || p.x + w <= c.x - halfW + px || p.x - w >= c.x + halfW - px || p.y + h <= c.y - halfH + px || p.y - h >= c.y + halfH - px) continue;
			shown.Add(Tuple.Create(p.z, "sprite " + r.sprite.name + " at " + at(p)));
		}
		foreach (Spine.Unity.SkeletonAnimation a in UnityEngine.Object.FindObjectsOfType<Spine.Unity.SkeletonAnimation>()) {
			Vector3 p = a.transform.position;
			// Skeletons and texts are judged by position alone, with no size, so one is listed
			// while its position is inside the view or on its edge.
			if (Math.Abs(p.x - c.x) > halfW || Math.Abs(p.y - c.y) > halfH) continue;
			shown.Add(Tuple.Create(p.z, "skeleton " + a.gameObject.name + " " + a.AnimationName + " at " + at(p)));
		}
		foreach (TMPro.TextMeshPro t in UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>()) {
			Vector3 p = t.transform.position;
			if (string.IsNullOrEmpty(t.text) || t.color.a <= 0 || Math.Abs(p.x - c.x) > halfW || Math.Abs(p.y - c.y) > halfH) continue;
			shown.Add(Tuple.Create(p.z, "text \"" + t.text.Replace("\n", "\\n") + "\" at " + at(p)));
		}
		// Ascending z lists nearer items first, since the camera sits at z -100. OrderBy keeps
		// items with equal z in the order they were found: sprites, then skeletons, then texts.
		foreach (Tuple<float, string> item in shown.OrderBy(i => i.Item1)) output.WriteLine(item.Item2);
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
			if (a.isPlaying && a.clip != null) output.WriteLine("music " + a.clip.name + (a.loop ? " (loop)" : ""));
		}
		output.WriteLine("--");
	}
}
