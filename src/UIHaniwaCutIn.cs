/*
 * Shows an animated cut-in for one haniwa, chosen by id, either over the title room or from the
 * reference room, and lets the player close it or record and share a GIF of its animation. The
 * constructor schedules the Spine animation and sounds and, on the title, an optional reward
 * balloon. Update advances a frame counter that fires sounds and effect sprites and marks when
 * actions become allowed, slides everything away once hidden, and drives the share progress
 * display. "share" starts the GIF recorder; UpdateSavingProgress, GifRecorded and ReadyToShare are
 * the public entry points for that recording phase, and a frame timeout also ends it through
 * ReadyToShare. "ok" slides the view away, then Clear releases everything, hands control back to
 * the current room and grants the roulette reward only if ReadyToShare has run.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.Purchasing;

public class UIHaniwaCutIn : UI {
	SpineInstance haniwa;
	/// <summary>
	/// Delayed callback scheduled in the constructor; Clear stops it so the animation step cannot
	/// run after teardown.
	/// </summary>
	Coroutine haniwaAnimTween;
	List<Instance> instances;
	/// <summary>
	/// Frame counter, advanced once per Update, that times the sound, the effect sprites and the
	/// point at which actions are accepted.
	/// </summary>
	int count;
	int id;
	/// <summary>
	/// Zero means inactive; set to 1 when saving reaches 100%, then counted up each frame until
	/// ReadyToShare fires.
	/// </summary>
	int gifCreationTimeoutCounter;
	string name;
	bool hide;
	bool onTitle;
	bool waitForActionSheetResult;
	/// <summary>
	/// Set once the share-reward balloon has appeared; Clear grants the reward only when this and
	/// didShare are both true.
	/// </summary>
	bool rewardRoulette;
	bool didShare;
	/// <summary>
	/// DoAction ignores every action until this is true.
	/// </summary>
	bool fullyLoaded;
	float hideMoveX;
	float hideMoveY;
	/// <summary>
	/// Share progress from 0 to 100: Update fakes the first half up to about 49, and
	/// UpdateSavingProgress maps the recorder's progress onto 50 to 100.
	/// </summary>
	float progress;
	Instance frame;
	Instance frameCover;
	Instance balloon;
	UITextPro progressText;
	UITextPro balloonText;
	public UIHaniwaCutIn(Main main, Game game, int id) : base(main, game) {
		this.id = id;
		uiBuilder = new UIBuilder(game, this);
		baseFolder = "HaniwaCutIn/";
		uiElements = new List<UIElement>();
		uiElementsToUpdate = new List<UIElement>();
		defaultDepth = -60;
		rewardRoulette = false;
		balloon = null;
		balloonText = null;
		didShare = false;
		fullyLoaded = false;
		name = game.haniwaLoader.GetHaniwaName(id);
		haniwa = null;
		onTitle = false;
		// On the title the Spine instance is created at once and played from "anime1"; elsewhere
		// it is created after 0.35 s, and actions wait for it (fullyLoaded), as Update, Clear and
		// "share" use it.
		if (game.currentRoom is Title) {
			onTitle = true;
			haniwa = new SpineInstance(0, -16, 0, 0, "cutin_" + name, "anime1", false, "Haniwa/");
			haniwa.SetDepth(-70, false);
			game.audioPlayer.Play(AudioPlayer.SE.HaniwaCutInAppear);
			Utils.WaitUntilAction(0.45f, () => {
				game.audioPlayer.Play(AudioPlayer.SE.HaniwaCutInSidestep);
			});
			haniwaAnimTween = Utils.WaitUntilAction(2, () => {
				haniwa.Play("anime2", true);
				// Half the time the first fanfare plays; otherwise the second and third each get a
				// 25% chance.
				if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
					Utils.RepeatAction(2, () => {
						game.audioPlayer.Play(AudioPlayer.SE.HaniwaCutInFanfare, 1);
					});
				} else {
					AudioPlayer.SE se;
					if (UnityEngine.Random.Range(0f, 1f) > 0.5f) {
						se = AudioPlayer.SE.HaniwaCutInFanfare2;
					} else {
						se = AudioPlayer.SE.HaniwaCutInFanfare3;
					}
					Utils.RepeatAction(2, () => {
						game.audioPlayer.Play(se, 1);
					});
				}
			});
			// The balloon appears only while the roulette is not yet ready and the second roulette
			// tutorial is done.
			if (!game.saveDataManager.saveData.rouletteReady && game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.Roulette2)) {
				Utils.WaitUntilAction(3, () => {
					rewardRoulette = true;
					balloon = new Instance(-185, -517);
					Position.SetDepth(balloon, -70);
					Image.Set(balloon, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_CUTIN_BALLOON));
					// Adding the balloon to instances makes Update update and move it and Clear
					// destroy it; instances is assigned later in this constructor, before this 3 s
					// callback runs.
					instances.Add(balloon);
					balloonText = new UITextPro(this, -185, -519, string.Empty, game.textLoader.Get("share_reward"));
					balloonText.SetFont("regular");
					balloonText.SetDepth(-71);
				});
			}
			// count starts at 0 on the title and 50 elsewhere, so the reference path skips the
			// 40-frame fix sound and reaches the 60-66 effects sooner; it is fullyLoaded with its
			// animation.
			count = 0;
		} else {
			haniwaAnimTween = Utils.WaitUntilAction(0.35f, () => {
				haniwa = new SpineInstance(0, -16, 0, 0, "cutin_" + name, "anime2", true, "Haniwa/");
				haniwa.SetDepth(-70, false);
				fullyLoaded = true;
			});
			count = 50;
		}
		instances = new List<Instance>();
		hide = false;
		hideMoveX = 0;
		hideMoveY = 0;
		waitForActionSheetResult = false;
		frame = null;
		frameCover = null;
		progressText = null;
		progress = 0;
		gifCreationTimeoutCounter = 0;
	}
	public override void Load(string fileName, bool animate = true) {
		if (uiBuilder.Load(fileName)) {
			uiBuilder.Build(animate);
			// Every text element is styled black, thin and without outline, and the "name" and
			// "description" tags get this haniwa's texts.
			foreach (UIElement element in uiElements) {
				if (element is UITextPro) {
					var textElement = (UITextPro)element;
					textElement.SetColor(Color.black);
					textElement.SetOutline(false);
					textElement.SetFont("thin");
					if (textElement.tag.Equals("name")) {
						textElement.SetText(game.textLoader.Get("haniwa_name_" + name));
						textElement.SetSize(UITextPro.fontSizes.Large);
					} else if (textElement.tag.Equals("description")) {
						textElement.SetText(game.textLoader.Get("haniwa_description_" + name));
					}
					textElement.SetVisible(false);
				}
			}
		} else {
			Debug.Log("Could not load Haniwa Cut In UI");
		}
	}
	public override void Update() {
		base.Update();
		count++;
		if (count == 40) {
			game.audioPlayer.Play(AudioPlayer.SE.HaniwaCutInFix);
		}
		//display "kiku" thingy  
		if (count == 60) {
			AddInstance(-180, 127, 0, 4, "c_kouka3");
		} else if (count == 62) {
			AddInstance(-180, 127, 0, 5, "c_kouka2");
		} else if (count == 64) {
			AddInstance(-180, 127, 0, 6, "c_kouka1");
		} else if (count == 66) {
			AddInstance(-181, 119, 0.1f, 7, "c_l1", "c_l2");
			AddInstance(-184, 130, 0.12f, 7, "c_ef1", "c_ef2");
		} else if (count == 90) {
			// On the reference path fullyLoaded may already be true from the 0.35 s callback; this
			// sets it regardless.
			fullyLoaded = true;
		}
		//update instances
		foreach (Instance i in instances) {
			i.Update();
		}
		//move instances, if they should be hidden
		if (hide) {
			foreach (Instance i in instances) {
				Position.Move(i, hideMoveX, hideMoveY);
			}
			// The haniwa is moved separately because it is not in instances.
			haniwa.Move(hideMoveX, hideMoveY);
		}
		//advance the progress until the gif is calculated
		if (progressText != null && progress < 49f) {
			// Each frame adds 0 to 0.75 while below 49, so the fake part stops between 49 and
			// 49.75; 48.9 plus 0.7 gives 49.6, shown as "50%".
			progress += UnityEngine.Random.Range(0f, 0.75f);
			progressText.SetText(Mathf.Ceil(progress).ToString() + "%");
		}
		//progress is done, update the frame to blink
		if (frame != null && progress >= 100) {
			// Blinks with an 8-frame period: count % 8 from 0 to 3 shows the first frame, 4 to 7
			// the second.
			if (((count % 8) < 4)) {
				Image.Set(frame, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_CUTIN_FRAME_1));
			} else {
				Image.Set(frame, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_CUTIN_FRAME_2));
			}
		}
		//update the frame cover
		if (frameCover != null) {
			// The cover shrinks vertically with the remaining fraction while its centre rises:
			// progress 0 gives scale 1 at y 128, 50 gives 0.5 at y 234, 100 gives 0 at y 340.
			Image.SetScale(frameCover, 1, 1f - progress / 100f);
			Position.Set(frameCover, frameCover.X, 340f - ((1f - progress / 100) * 212));
		}
		//timer for saving the gif
		if (gifCreationTimeoutCounter > 0) {
			gifCreationTimeoutCounter++;
			// The counter starts at 1, so ReadyToShare runs once it passes 330, after 330 further
			// Update calls.
			if (gifCreationTimeoutCounter > 60 * 5.5f) {
				ReadyToShare();
			}
		}
	}
	/// <summary>
	/// Depth is relative to defaultDepth (-60), so depth 4 gives -56; with a second image the
	/// sprite alternates between both at a random speed from 0.05 to 0.1.
	/// </summary>
	void AddInstance(float x, float y, float imageSpeed, float depth, string image, string image2 = "") {
		var instance = new Instance(x, y);
		if (!image2.Equals(string.Empty)) {
			Image.Set(instance, GetSprite("UI/HaniwaCutIn/" + image), GetSprite("UI/HaniwaCutIn/" + image2));
			instance.imageSpeed = UnityEngine.Random.Range(0.05f, 0.1f);
		} else {
			Image.Set(instance, GetSprite("UI/HaniwaCutIn/" + image));
		}
		Position.SetDepth(instance, defaultDepth + depth);
		instances.Add(instance);
	}
	public void UpdateSavingProgress(float progress_) {
		// Example: recorder progress 0 gives 50, 60 gives 80, 100 or more gives 100; progressText
		// must exist, which only "share" ensures.
		progress = Mathf.Min(50 + (progress_ / 2), 100); //first part of the progress is allways complete (calculating the gif)
		int p = Mathf.CeilToInt(progress);
		progressText.SetText(p.ToString() + "%");
		// The timeout starts only when the rounded value reaches exactly 100.
		if (p == 100) {
			//start the timeout counter
			gifCreationTimeoutCounter = 1;
		}
	}
	//when gif	is recorded
	public void GifRecorded() {
		// Puts the haniwa back to -70 after "share" raised it to -57.
		haniwa.SetDepth(-70, false);
	}
	/// <summary>
	/// Ends the share phase: buttons come back, the overlay is removed, and resetting the counter
	/// stops the timeout from firing again.
	/// </summary>
	public void ReadyToShare() {
		EnableButton("ok", 0, true);
		EnableButton("share", 0, true);
		if (progressText != null) {
			progressText.Destroy();
			progressText = null;
		}
		if (frame != null) {
			instances.Remove(frame);
			frame.Destroy();
			frame = null;
		}
		if (frameCover != null) {
			instances.Remove(frameCover);
			frameCover.Destroy();
			frameCover = null;
		}
		progress = 0;
		gifCreationTimeoutCounter = 0;
		// Marks that a share finished, which Clear needs before granting the roulette reward.
		didShare = true;
	}
	public override void DoAction(string action, int param = 0) {
		//cannot be actioned
		if (!fullyLoaded) {
			return;
		}
		//process actions
		switch (action) {
			//close the anim
			case "ok":
				// The balloon is removed from instances before it is destroyed, so Clear does not
				// destroy it a second time.
				Hide();
				//remove balloon
				if (balloon != null) {
					instances.Remove(balloon);
					balloon.Destroy();
					balloon = null;
				}
				if (balloonText != null) {
					balloonText.Destroy();
					balloonText = null;
				}
				// On the title the view slides down 112 per frame after 0.5 s and clears at 1.5 s;
				// elsewhere it slides right 112 per frame after 0.1 s and clears at 0.5 s.
				if (onTitle) {
					Utils.WaitUntilAction(0.5f, () => {
						hide = true;
						hideMoveY = -112;
					});
					Utils.WaitUntilAction(1.5f, () => {
						Clear();
						//let title do the rest
						var room = game.currentRoom as Title;
						room.SawHaniwa(id);
					});
				} else {
					Utils.WaitUntilAction(0.1f, () => {
						hide = true;
						hideMoveX = 112;
					});
					Utils.WaitUntilAction(0.5f, () => {
						Clear();
						var room = game.currentRoom as Reference;
						room.HaniwaDetailViewingEnded();
					});
				}
				break;
			//share
			case "share":
				//bring up to front
				haniwa.SetDepth(-57, false);
				//play the animation
				haniwa.Play("anime2", true);
				// The length of anime2 sets how long the recorder records.
				float length = haniwa.GetCurrentAnimationDuration();
				Debug.Log("GIF for haniwa (" + name + ") duration: " + length);
				//set Tweet message
				game.gifRecorder.tweetText = game.textLoader.Get("haniwa_name_" + name) + "\n" + game.textLoader.Get("haniwa_description_" + name) + "\nhttp://game.example/horuhoru/ #" + game.textLoader.Get("share_hashtag");
				game.gifRecorder.Start(length);
				// Gives the recorder a reference back to this cut-in.
				game.gifRecorder.cutIn = this;
				//tapjoy
				if (onTitle) {
					game.tapjoyAgent.TrackEvent("SNS", "シェア", "カットイン", null, 1);
				} else {
					game.tapjoyAgent.TrackEvent("SNS", "シェア", "図鑑", null, 1);
				}
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					waitForActionSheetResult = true;
				}
				//add the frame
				frame = new Instance(-180, 128);
				Position.SetDepth(frame, -75);
				Image.Set(frame, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_CUTIN_FRAME_1));
				instances.Add(frame);
				frameCover = new Instance(-180, 128);
				Position.SetDepth(frameCover, -74);
				Image.Set(frameCover, game.resourceLoader.GetSprite(ResourceLoader.HANIWA_CUTIN_FRAME_COVER));
				instances.Add(frameCover);
				//add the progress text
				progressText = new UITextPro(this, -180, 128, "progress", "0%");
				progressText.SetOutline(true);
				progressText.SetDepth(-75);
				//disable buttons
				EnableButton("ok", 0, false, "HaniwaCutIn/c_btn_ok3");
				EnableButton("share", 0, false, "HaniwaCutIn/c_btn_share3");
				//remove balloon
				if (balloon != null) {
					instances.Remove(balloon);
					balloon.Destroy();
					balloon = null;
				}
				if (balloonText != null) {
					balloonText.Destroy();
					balloonText = null;
				}
				// Resetting the counter stops a timeout still running from an earlier share from
				// ending this one early.
				gifCreationTimeoutCounter = 0;
				break;
		}
	}
	public override void Clear() {
		base.Clear();
		haniwa.Destroy();
		if (haniwaAnimTween != null) {
			Utils.StopCoroutines(haniwaAnimTween);
		}
		// Instances are destroyed from the end; the list itself is not cleared.
		for (int i = instances.Count - 1; i >= 0; i--) {
			instances[i].Destroy();
		}
		if (progressText != null) {
			progressText.Destroy();
			progressText = null;
		}
		if (balloonText != null) {
			balloonText.Destroy();
			balloonText = null;
		}
		game.ui.sub = null;
		//give out reward (if necessary)
		if (rewardRoulette && didShare && game.currentRoom is Title) {
			game.saveDataManager.saveData.rouletteReady = true;
			game.saveDataManager.Save();
			var room = game.currentRoom as Title;
			room.StartRouletteLater();
		}
	}
}
