// Stand-in for the ADG (AdGeneration) banner SDK for Unity: no ad network here, so a load "receives" a
// banner at once, told by the message ADGReceiveAd (or ADGFailedToReceiveAd) sent to the object
// named MessageObjName; showing, hiding, pausing, resuming and finishing print what they do.
using UnityEngine;

public static class ADGUnitySDK {
	public static bool IsEnableTest;
	public static bool IsGeolocationEnabled;
	public static string IOSLocationID;
	public static string AndroidLocationID;
	public static string AdType;
	public static string Horizontal;
	public static string Vertical;
	public static int[] Margin;
	public static bool IsIOSEasyPosition;
	public static float X;
	public static float Y;
	public static int Width;
	public static int Height;
	public static string MessageObjName;

	private static bool initialised;

	/// <summary>Sets the banner up and loads its first ad.</summary>
	public static void initADG() {
		initialised = true;
		Debug.Log("ADG: init " + AdType + " banner " + LocationID() + (IsEnableTest ? " (test)" : ""));
		loadADG();
	}

	/// <summary>Loads an ad; once initialised one arrives at once, before that the load fails.</summary>
	public static void loadADG() {
		if (initialised) Send("ADGReceiveAd", LocationID());
		else Send("ADGFailedToReceiveAd", "not initialised");
	}

	public static bool canCallADG() {
		return initialised;
	}

	public static void showADG() {
		Debug.Log("ADG: show banner " + LocationID() + " at " + X + "," + Y + " (" + Horizontal + " " + Vertical + "), " + Width + "x" + Height);
	}

	public static void hideADG() {
		Debug.Log("ADG: hide banner " + LocationID());
	}

	public static void pauseADG() {
		Debug.Log("ADG: pause banner " + LocationID());
	}

	public static void resumeADG() {
		Debug.Log("ADG: resume banner " + LocationID());
	}

	public static void finishADG() {
		Debug.Log("ADG: finish banner " + LocationID());
		initialised = false;
	}

	private static string LocationID() {
		return Application.platform == RuntimePlatform.IPhonePlayer ? IOSLocationID : AndroidLocationID;
	}

	private static void Send(string message, string value) {
		GameObject receiver = GameObject.Find(MessageObjName);
		if (receiver == null) Debug.Log("ADG: no object " + MessageObjName + " for " + message);
		else receiver.SendMessage(message, value);
	}
}
