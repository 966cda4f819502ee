/*
 * Builds a static screen that shows what is needed to unlock the next area: two haniwa collection
 * tasks with their progress, a photo of the current area and a pixelated photo of the next one,
 * and an unlock button with its cost. Everything is created once in the constructor, and sprites
 * go through AddInstance so that Destroy can release them together with the optional sparkle
 * effect. When the current area is already the last one (noMore), placeholder art and the
 * "unknown" text replace every requirement. Update only forwards frames to the tutorial.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Logic;

public class Carpenter : Room {
	/// <summary>
	/// Every sprite created through AddInstance, so Destroy can release all of them in one loop.
	/// </summary>
	private List<Instance> instances;
	/// <summary>
	/// Created only when the next area can be unlocked, and null otherwise, which is why Destroy
	/// checks it.
	/// </summary>
	private SpineInstance kirakiraEffect;

	public Carpenter(Game game) : base(game) {
		Cam.SetPosition(0, 0);

		instances = new List<Instance>();

		Instance instance;

		instance = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_BACKGROUND), 0, 0, 20);
		Image.SetScale(instance, 1.334f);

		// Clamped so that on the last area the requirement and photo lookups still use a valid
		// area index instead of MAX_AREAS + 1.
		int nextArea = Mathf.Min(game.CurrentArea + 1, Game.MAX_AREAS);

		int haniwa1 = game.stageLoader.GetUnlockReqHaniwa(nextArea, 0);
		int haniwa2 = game.stageLoader.GetUnlockReqHaniwa(nextArea, 1);
		int req1 = game.stageLoader.GetUnlockReqAmount(nextArea, 0);
		int req2 = game.stageLoader.GetUnlockReqAmount(nextArea, 1);

		// Progress is capped at the requirement so the "done" checks below can test equality; for
		// example, 7 collected against a requirement of 5 becomes 5, which shows as done rather
		// than 7/5.
		int current1 = Mathf.Min(game.saveDataManager.HaniwaCollected(haniwa1), req1);
		int current2 = Mathf.Min(game.saveDataManager.HaniwaCollected(haniwa2), req2);

		bool noMore = game.CurrentArea == Game.MAX_AREAS;

        SpriteResource nextAreaPhoto;

        SpriteResource sprite = Haniwa.sprites[haniwa1];

		if(noMore) {
			sprite = game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_HANIWA_NO_MORE);
		}

		// The reference to the haniwa sprite is kept in instance, because the task and cover calls
		// below discard their return values; Pixelate later acts on this sprite.
		instance = AddInstance(sprite, -246, 216, 18);
		Image.SetScale(instance, 0.85f);

		if(current1 == req1 && !noMore) {
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK_DONE), 0, 263, 19);
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK_DONE_COVER), -246, 237, 17);
		} else {
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK), 0, 263, 19);
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK_COVER), -246, 237, 17);

			// A haniwa that has never been collected is pixelated so its look stays hidden.
			if(current1 == 0 && !noMore) {
				Image.Pixelate(instance);
			}
		}

		// The second task row repeats the first one, 120 units lower, using its own depths.
		sprite = Haniwa.sprites[haniwa2];

		if(noMore) {
			sprite = game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_HANIWA_NO_MORE);
		}

		instance = AddInstance(sprite, -246, 96, 14);
		Image.SetScale(instance, 0.85f);

		if(current2 == req2 && !noMore) {
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK_DONE), 0, 143, 15);
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK_DONE_COVER), -246, 117, 13);
		} else {
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK), 0, 143, 15);
			AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_TASK_COVER), -246, 117, 13);

			if(current2 == 0 && !noMore) {
				Image.Pixelate(instance);
			}
		}

		AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_LINE), 0, 51, 0);

		float offset, tilt;

		// Each photo sits inside a frame tilted by a random angle of up to 5 degrees either way;
		// the photo is pushed offset units along the direction perpendicular to the tilt so it stays
		// aligned with the frame.
		offset = 8;
		tilt = UnityEngine.Random.Range(-5f, 5f);
		instance = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_PHOTO_S), -204, -158, -1);
		Image.SetAngle(instance, tilt);

		// The current area's photo is placed inside the small frame at 0.4 scale and rotated with
		// it.
		instance = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_PHOTO[game.CurrentArea]), -204 + Position.LengthDirX(offset, tilt + 90), -158 + Position.LengthDirY(offset, tilt + 90), -2);
		Image.SetScale(instance, 0.4f);
		Image.SetAngle(instance, tilt);

		offset = 16;
		tilt = UnityEngine.Random.Range(-5f, 5f);
		instance = AddInstance(game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_PHOTO_M), 134, -110, -3);
		Image.SetAngle(instance, tilt);

		// The next area's photo is always chosen first and is only swapped for the "no more" art
		// on the last area.
		nextAreaPhoto = game.resourceLoader.GetSprite(ResourceLoader.KINDERGARTEN_PHOTO[nextArea]);

		if(noMore) {
			nextAreaPhoto = game.resourceLoader.GetSprite(ResourceLoader.CARPENTER_PHOTO_NO_MORE);
		}

		instance = AddInstance(nextAreaPhoto, 134 + Position.LengthDirX(offset, tilt + 90), -110 + Position.LengthDirY(offset, tilt + 90), -4);
		Image.SetAngle(instance, tilt);

		// The next area is previewed pixelated, so only its outline can be seen until it is
		// unlocked.
		if(!noMore) {
			Image.SetScale(instance, 0.7f);
			Image.Pixelate(instance);
		}

		game.ui.Load("ui_carpenter");

		// Must run after the UI layout has loaded, because it writes into the coins and
		// playerlevel elements of that layout.
		UpdateUI();

		UITextPro title = game.ui.GetTextElement("title");
		title.SetFont("regular");
		title.ScaleToWidth(200);

		UITextPro speechBalloon = game.ui.GetTextElement("thought_bubble");
		speechBalloon.ScaleToWidth(416);

		string unknown = game.textLoader.Get("reference_unknown");

		// A haniwa's name appears only after at least one has been collected; until then the
		// description stays "unknown".
		if(current1 == 0 || noMore) {
			game.ui.UpdateText("task1_description", unknown, "regular");
		} else {
			game.ui.UpdateText("task1_description", game.textLoader.Get("haniwa_name_" + game.haniwaLoader.GetHaniwaName(haniwa1)), "regular");
		}

		if(current2 == 0 || noMore) {
			game.ui.UpdateText("task2_description", unknown, "regular");
		} else {
			game.ui.UpdateText("task2_description", game.textLoader.Get("haniwa_name_" + game.haniwaLoader.GetHaniwaName(haniwa2)), "regular");
		}

		// Progress reads "unknown" on the last area, a done label when the capped count meets the
		// requirement, and otherwise "current/required", for example "3/5".
		if(noMore) {
			game.ui.UpdateText("task1_progress", unknown, string.Empty);
		} else if(current1 == req1) {
			game.ui.UpdateText("task1_progress", game.textLoader.Get("task_done"), string.Empty);
		} else {
			game.ui.UpdateText("task1_progress", current1.ToString() + "/" + req1.ToString(), string.Empty);
		}

		if(noMore) {
			game.ui.UpdateText("task2_progress", unknown, string.Empty);
		} else if(current2 == req2) {
			game.ui.UpdateText("task2_progress", game.textLoader.Get("task_done"), string.Empty);
		} else {
			game.ui.UpdateText("task2_progress", current2.ToString() + "/" + req2.ToString(), string.Empty);
		}

		// When the area can't be unlocked, the button is disabled, and its locked art depends on
		// whether coins already cover the cost (in that case the missing piece is the haniwa
		// tasks). When it can be unlocked, the sparkle effect plays instead.
		if(!game.GetNextAreaUnlockable(true)) {
			if(game.Coins >= (game.stageLoader.GetUnlockCost(nextArea))) {
				game.ui.EnableButton("unlock_next_area", 0, false, "Shop/d2_btn_lock2");
			} else {
				game.ui.EnableButton("unlock_next_area", 0, false, "Shop/d2_btn_lock");
			}
		}
		else{
			kirakiraEffect = new SpineInstance(0f, -360f, 0f, 0f, "ef_daiku", "ef_daiku");
		}

		// Formats with group separators, so 12000 becomes "12,000" in a culture that uses commas.
		string cost = string.Format("{0:n0}", (game.stageLoader.GetUnlockCost(nextArea)));

		if(noMore){
			cost = unknown;
		}

		game.ui.UpdateButtonText("unlock_next_area", 0, cost, string.Empty);

		// The unlock tutorial runs only while it is still uncompleted and only when unlocking is
		// actually possible.
		if (!game.saveDataManager.TutorialIsCompleted(Tutorial.Scenes.UnlockNextArea) && game.GetNextAreaUnlockable(true)){
			game.tutorial.AddMessage("unlock_area_2a", "unlock_area_3");
			game.tutorial.Start();
		}
	}

	/// <summary>
	/// Creates a sprite at the given position and depth and records it in instances so Destroy will
	/// release it.
	/// </summary>
	private Instance AddInstance(SpriteResource sprite, float x, float y, float depth) {
		Instance inst = new Instance(x, y);
		Image.Set(inst, sprite);
		Position.SetDepth(inst, depth);

		instances.Add(inst);

		return inst;
	}

	public override void Update() {
		if (game.tutorial.IsReady())
			game.tutorial.Update();
	}

	/// <summary>
	/// Public so that other code can refresh the coin and level readouts after they change.
	/// </summary>
	public void UpdateUI() {
		game.ui.UpdateText("coins", string.Format("{0:n0}", game.Coins));
		game.ui.UpdateText("playerlevel", game.textLoader.Get("level_abbreviation") + game.PlayerLevel.ToString());
	}

	/// <summary>
	/// Releases every tracked sprite and the sparkle effect if it was created.
	/// </summary>
	public override void Destroy() {
		foreach(Instance i in instances) {
			i.Destroy();
		}
		instances.Clear();

		if(kirakiraEffect != null){
			kirakiraEffect.Destroy();
		}
	}
}
