// Stand-in for Twitter Kit for Unity (TwitterKit.Unity): there is no Twitter account here, so logging
// in fails with an error and so does composing a tweet.
using System;
using UnityEngine;

namespace TwitterKit.Unity {
	public class TwitterSession { }

	public class ApiError {
		public int code;
		public string message;

		public ApiError(int code, string message) { this.code = code; this.message = message; }
	}

	public static class Twitter {
		private static bool initialised;
		private static string composeTitle, tweetButton, cancelButton;

		public static void Init() {
			initialised = true;
		}

		public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback) {
			failureCallback(new ApiError(0, initialised ? "no Twitter account on this device" : "Twitter is not initialised"));
		}

		/// <summary>The labels of the compose screen: its title, the tweet button and the cancel button.</summary>
		public static void CustomSettings(string title, string tweet, string cancel) {
			composeTitle = title;
			tweetButton = tweet;
			cancelButton = cancel;
		}

		public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags,
				Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback) {
			Debug.Log("Twitter compose (" + composeTitle + "): " + text + " " + string.Join(" ", hashtags) + " [" + imageUri + "]");
			failureCallback(new ApiError(0, "no Twitter account on this device"));
		}
	}
}
