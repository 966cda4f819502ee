// Stand-in for Pro GIF (ProGifManager): records from the camera it is given by counting the frames it
// would capture. There is no renderer, so saving writes a blank placeholder GIF (header, screen size
// and trailer, no images) under Application.persistentDataPath, reporting progress frame by frame.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ProGifManager : MonoBehaviour {
	private static ProGifManager instance;

	private int width, height, fps;
	private float maxDuration;
	private Camera camera;
	private bool recording;
	private float recordedTime;
	private int lastGifId;

	/// <summary>The one recorder, made on first use.</summary>
	public static ProGifManager Instance {
		get {
			if (instance == null) instance = new GameObject("ProGifManager").AddComponent<ProGifManager>();
			return instance;
		}
	}

	/// <summary>Frame size, the longest stretch kept (the last seconds), frames per second, loop count and quality.</summary>
	public void SetRecordSettings(bool autoAspect, int width, int height, float duration, int fps, int loop, int quality) {
		this.width = width;
		this.height = height;
		this.maxDuration = duration;
		this.fps = fps;
	}

	public void StartRecord(Camera camera) {
		this.camera = camera;
		recordedTime = 0;
		recording = true;
	}

	public void StopRecord() {
		recording = false;
	}

	/// <summary>Frames recorded so far, at most maxDuration seconds' worth.</summary>
	private int Frames() {
		return Mathf.FloorToInt(Mathf.Min(recordedTime, maxDuration) * fps);
	}

	private void Update() {
		if (recording && camera != null) recordedTime += Time.unscaledDeltaTime;
	}

	/// <summary>Stops recording, then encodes one recorded frame per frame and writes the file.</summary>
	public void SaveRecord(Action onPreProcessingDone, Action<int, float> onFileSaveProgress, Action<int, string> onFileSaved) {
		recording = false;
		StartCoroutine(Save(++lastGifId, Frames(), onPreProcessingDone, onFileSaveProgress, onFileSaved));
	}

	private IEnumerator Save(int gifId, int frames, Action onPreProcessingDone, Action<int, float> onProgress, Action<int, string> onSaved) {
		if (onPreProcessingDone != null) onPreProcessingDone();
		for (int i = 1; i < frames; i++) {
			yield return null;
			if (onProgress != null) onProgress(gifId, (float)i / frames);
		}
		yield return null;
		Directory.CreateDirectory(Application.persistentDataPath);
		string path = Path.Combine(Application.persistentDataPath, "gif_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".gif");
		using (BinaryWriter file = new BinaryWriter(File.Create(path))) {
			file.Write(System.Text.Encoding.ASCII.GetBytes("GIF89a"));
			file.Write((ushort)width);
			file.Write((ushort)height);
			file.Write(new byte[] { 0, 0, 0, 0x3B });
		}
		Debug.Log("ProGif: saved " + frames + " frames of " + width + "x" + height + " from " + (camera == null ? "a camera now gone" : camera.gameObject.name) + " to " + path);
		if (onProgress != null) onProgress(gifId, 1f);
		if (onSaved != null) onSaved(gifId, path);
	}

	/// <summary>Drops the recording and the camera.</summary>
	public void Clear() {
		recording = false;
		recordedTime = 0;
		camera = null;
	}
}
