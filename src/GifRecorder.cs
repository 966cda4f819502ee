/*
 * Records a short square GIF of play through a dedicated orthographic camera and shares it. Start
 * creates the camera and begins recording, Stop ends the recording, and Save hands three callbacks
 * to the recorder. OnSavingProgress reports progress to the optional cut-in and removes the camera
 * when saving is done, while OnGifSaved keeps the path and calls Share. Share uses the native
 * share sheet on iPhone and Twitter compose on Android, logging in first when no session exists.
 */
using System;
using System.IO;
using UnityEngine;
using Logic;
using SocialConnector;
using TwitterKit.Unity;


public class GifRecorder {

	public string tweetText;
	public UIHaniwaCutIn cutIn;

	private Game game;
	private ProGifManager proGif;
	const int SIZE = 360; 
	const int FPS = 15;
	const float MAX_DURATION = 2.5f;

	string gifPath;
	TwitterSession twitterSession;

	GameObject camObject;

	public GifRecorder(Game game) {
		this.game = game;

		proGif = ProGifManager.Instance;
		// Records 360 by 360 pixels at 15 frames per second, for at most 2.5 seconds.
		proGif.SetRecordSettings( false, SIZE, SIZE, MAX_DURATION, FPS, 0, 100);
		gifPath = string.Empty;
		twitterSession = null;
		tweetText = string.Empty;
		cutIn = null;
		camObject = null;
	}

	public void Start(float stopAndSaveAfterSeconds = 0) {
		Debug.Log("Start recording GIF");

		// Prepare a camera
		camObject = new GameObject("Gif Camera");
		camObject.AddComponent<Camera>();

		// set the camera settings
		Camera cam = camObject.GetComponent<Camera>();
		camObject.transform.position = new Vector3(-1.8f, 1.3f, -58f);
		cam.orthographic = true;
		cam.orthographicSize = 2;
		// Viewport height is the screen's width-to-height ratio.
		cam.rect = new Rect(0, 0, 1, View.width/View.height);

		// With a positive delay, stopping and saving happen on their own; otherwise Stop and Save
		// must be called.
		if(stopAndSaveAfterSeconds > 0) {
			Utils.WaitUntilActionInRealtime(stopAndSaveAfterSeconds, () => {
				Stop();
				Save();
			});
		}
		proGif.StartRecord(cam);
	}

	public void Stop() {
		proGif.StopRecord();

		if(cutIn != null) {
			cutIn.GifRecorded();
		}
	}

	void OnPreProcessDone() {
		Debug.Log("[GifRecorder] On pre-processing done.");
	}

	void OnSavingProgress(int gifId, float progress) {

		// progress runs up to 1, and the cut-in receives it as a percent.
		if(progress >= 1) {

			Debug.Log("[GifRecorder] The gif file is created");
			GameObject.Destroy(camObject);
			camObject = null;
		}
		if(cutIn != null) {
			cutIn.UpdateSavingProgress(progress * 100);
		}

	}

	void OnGifSaved(int gifId, string path) {

		//Done creating gif.
		proGif.Clear();

		Debug.Log("[GifRecorder] On saved, path: " + path);
		gifPath = path;

		//Start sharing
		Share();
		// The cut-in is told sharing is ready one second after sharing starts.
		Utils.WaitUntilAction(1, () => {
			if(cutIn != null) {
				cutIn.ReadyToShare();
			}
		});


	}

	public void Save() {
		proGif.SaveRecord(OnPreProcessDone, OnSavingProgress, OnGifSaved);
	}

	public void Share() {
		Debug.Log ("start gif share");

		switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer: {
				ShareNative();
				break;
			}
			case RuntimePlatform.Android: {
				ShareTwitter();
				break;
			}
			default: {
				break;
			}
		}
	}

	public void ShareNative() {
		Debug.Log ("attempt native gif share");
		SocialConnector.SocialConnector.Share(tweetText, string.Empty, gifPath);
	}

	public void ShareTwitter() {
		if (Application.platform != RuntimePlatform.Android)
			return;
		
		Debug.Log ("attempt twitter gif share");
		// Without a session it logs in first, then calls itself again to compose.
		if(twitterSession == null) {
			Debug.Log("No twitter session -> Init()");
			Twitter.Init();
			Twitter.LogIn(session => {
				Debug.Log("Twitter logged in.");
				twitterSession = session;
				ShareTwitter();
			}, error => {
				Debug.Log("Twitter: "+error.message);
			});
		} else {
			// The file check only logs; it does not stop the share.
			Uri uri = new Uri(gifPath);
			if (uri.IsFile) {
				string fileName = Path.GetFileName(uri.LocalPath);
				Debug.Log("isFile: " + fileName);
			} else {
				Debug.Log("isn'tFile");
			}
			Twitter.CustomSettings(game.textLoader.Get("twitter_compose_title"), game.textLoader.Get("share_action_tweet"), game.textLoader.Get("button_cancel"));
			// Three tag slots: the second is the current language's name and the third stays
			// empty.
			string[] hashTags = {string.Empty, string.Empty, string.Empty};
			hashTags[0] = "#ハニワほるほる";
			hashTags[1] = UISettings.languageNames[(int)game.language];

			Twitter.Compose(twitterSession, gifPath, tweetText, hashTags, str => {
				Debug.Log("Twitter Compose: "+str);
			}, error => {
				Debug.Log("Twitter Compose: "+error.message);
			}, () => {
				Debug.Log("Twitter Compose: cancelled");
			});
		}
	}
}
