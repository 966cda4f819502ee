// Stand-in for the VAMP video ad SDK for Unity: no ad network here, so a load makes an ad ready a few
// frames later (VAMPDidReceive) and showing it plays a placeholder video for a second, then sends
// VAMPDidComplete and VAMPDidClose (only the close when a test has the viewer close it early).
// Messages go to the object given to initVAMP, as "placement,price".
using System.Collections;
using UnityEngine;

public static class VAMPUnitySDK {
	private const int LoadFrames = 10;
	private const int PlayFrames = 30;
	/// <summary>No ad is sold here, so every message carries this price.</summary>
	private const string Price = "0";

	private static bool testMode, debugMode;
	private static GameObject receiver;
	private static string placementId;
	private static Runner runner;
	private static bool loading, ready;

	/// <summary>Runs the SDK's waits frame by frame, on an object of its own.</summary>
	private class Runner : MonoBehaviour { }

	public static class MessageUtil {
		/// <summary>Splits a "placement,price" message into its parts.</summary>
		public static string[] ParseMessage(string msg) {
			return msg.Split(',');
		}
	}

	public static void setTestMode(bool enabled) { testMode = enabled; }

	public static void setDebugMode(bool enabled) { debugMode = enabled; }

	/// <summary>Keeps the object that receives the SDK's messages and the placement to load.</summary>
	public static void initVAMP(object owner, GameObject receiverObject, string placement) {
		receiver = receiverObject;
		placementId = placement;
		if (debugMode) Debug.Log("VAMP: init placement " + placement + (testMode ? " (test)" : ""));
	}

	/// <summary>Set only by a test's own call: no ad is ever filled, so none gets ready.</summary>
	public static bool NoFillForTest;

	/// <summary>Set only by a test's own call: the viewer closes each video before its end.</summary>
	public static bool ClosedEarlyForTest;

	public static void load() {
		// A load still under way goes on, unless its runner object is gone.
		if (ready || NoFillForTest || (loading && runner != null)) return;
		loading = true;
		GetRunner().StartCoroutine(Load());
	}

	public static bool isReady() { return ready; }

	/// <summary>Plays the ready ad; without one it fails.</summary>
	public static void show() {
		if (!ready) {
			Send("VAMPDidFail");
			return;
		}
		ready = false;
		GetRunner().StartCoroutine(Play());
	}

	private static IEnumerator Load() {
		for (int i = 0; i < LoadFrames; i++) yield return null;
		loading = false;
		ready = true;
		Send("VAMPDidReceive");
	}

	private static IEnumerator Play() {
		Debug.Log("VAMP: playing video ad " + placementId);
		for (int i = 0; i < PlayFrames; i++) yield return null;
		if (!ClosedEarlyForTest) Send("VAMPDidComplete");
		Send("VAMPDidClose");
	}

	private static Runner GetRunner() {
		if (runner == null) runner = new GameObject("VAMPUnitySDK").AddComponent<Runner>();
		return runner;
	}

	private static void Send(string message) {
		if (receiver != null) receiver.SendMessage(message, placementId + "," + Price);
	}
}
