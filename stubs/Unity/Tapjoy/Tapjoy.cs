// Stand-in for the Tapjoy SDK (TapjoyUnity): connects at once, prints what is tracked, and answers a
// placement's content request at once with its content ready.
using System;
using UnityEngine;

namespace TapjoyUnity {
	public static class Tapjoy {
		public static bool IsConnected { get; private set; }

		public static void Connect() {
			IsConnected = true;
			Debug.Log("Tapjoy: connected");
		}

		public static void TrackEvent(string category, string name, long value) {
			Debug.Log("Tapjoy: event " + category + " / " + name + " = " + value);
		}

		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) {
			Debug.Log("Tapjoy: event " + category + " / " + name + " (" + parameter1 + ", " + parameter2 + ") = " + value);
		}

		public static void SetUserLevel(int userLevel) {
			Debug.Log("Tapjoy: user level " + userLevel);
		}

		public static void SetUserCohortVariable(int variableIndex, string value) {
			Debug.Log("Tapjoy: cohort " + variableIndex + " = " + value);
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId) {
			Debug.Log("Tapjoy: purchase " + productId + " " + currencyCode + " " + productPrice + (campaignId == null ? "" : " campaign " + campaignId));
		}
	}

	public class TJPlacement {
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;

		private bool contentReady;

		public string Name { get; private set; }

		private TJPlacement(string name) { Name = name; }

		public static TJPlacement CreatePlacement(string placementName) {
			return new TJPlacement(placementName);
		}

		public void RequestContent() {
			contentReady = true;
			// Both events fire at once, in this order, within the call. The Tapjoy SDK raises them
			// later, after a network request.
			if (OnRequestSuccess != null) OnRequestSuccess(this);
			if (OnContentReady != null) OnContentReady(this);
		}

		public bool IsContentReady() { return contentReady; }

		public void ShowContent() {
			Debug.Log("Tapjoy: showing placement " + Name);
			contentReady = false;
		}
	}
}
