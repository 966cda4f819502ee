/*
 * Shows the player's records in two views. A horizontal SwipeView holds one KindergartenInfo card
 * per area reached and opens on the newest card. A vertical ScrollView lists four lifetime
 * counters, a separator, and four skill rows. Update drives both views and greys out the swipe
 * arrows at either end of the card list. Scroll lets the arrow buttons move the swipe view, and
 * Destroy releases the views, the title text and the tracked sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class Records : Room {
	private SwipeView swipeView;
	private ScrollView scrollView;

	private List<Instance> instances;

	private UITextPro titleKindergartens;
	private int kindergartenIndex;

	public Records(Game game) : base(game) {
		// Starts at -1 so that the first Update always sees a change and sets the arrow buttons.
		kindergartenIndex = -1;

		instances = new List<Instance>();
		instances.Add(new Instance(0, 352.5f));
		instances.Add(new Instance(0, -282f));
		instances.Add(new Instance(0, -634.5f));

		Image.Set(instances[0], game.resourceLoader.GetSprite(ResourceLoader.RECORDS_BACKGROUND_1));
		Image.Set(instances[1], game.resourceLoader.GetSprite(ResourceLoader.RECORDS_BACKGROUND_2));
		Image.Set(instances[2], game.resourceLoader.GetSprite(ResourceLoader.RECORDS_BACKGROUND_3));

		Position.SetDepth(instances[0], -20);
		Position.SetDepth(instances[1], 10);
		Position.SetDepth(instances[2], -10);

		Image.SetScale(instances[0], 1.34f);
		Image.SetScale(instances[1], 1.34f);
		Image.SetScale(instances[2], 1.34f);

		titleKindergartens = new UITextPro(game.ui, 0, 502, string.Empty, game.textLoader.Get("record_kindergartens"));
		titleKindergartens.SetFont("regular");
		titleKindergartens.SetColor(Color.white);
		titleKindergartens.SetDepth(-22);

		Instance balloon = new Instance(0, 496);
		Image.Set(balloon, game.resourceLoader.GetSprite(ResourceLoader.RECORDS_BALLOON));
		Position.SetDepth(balloon, -21);
		// The balloon is added to instances so Destroy releases it with the backgrounds.
		instances.Add(balloon);

		swipeView = new SwipeView(-250, 250, 539, 108);

		for(int i = 1; i <= game.CurrentArea; i++) {
			// Cards are 650 units apart with the newest at x 0; with CurrentArea 3, areas 1, 2 and
			// 3 sit at -1300, -650 and 0.
			KindergartenInfo kindergartenInfo = new KindergartenInfo(game, this, i, swipeView, (i - game.CurrentArea) * 650, 287);
			swipeView.AddItem(kindergartenInfo);
		}

		// Index CurrentArea - 1 is the last card, so the view opens on the newest area.
		swipeView.ScrollTo(game.CurrentArea - 1);

		scrollView = new ScrollView(-375f, 375f, 24f, -599f, -91f);

		List<string> names = new List<string> { "records_dig_count", "records_block_crushed_count", "records_haniwa_get_count", "records_coin_get_count" };
		// The play count is shown one higher than the saved value, and the values line up with
		// names by index.
		List<long> values = new List<long> { game.saveDataManager.saveData.plays + 1, game.saveDataManager.saveData.blockCrushedCount, 
			game.saveDataManager.saveData.haniwaGetCount, game.saveDataManager.saveData.coinGetCount };

		for(int i = 0; i < names.Count; i++) {
			// Rows step 72 units down from -32 (-32, -104, -176, -248). The line then sits at
			// -320, and skill rows begin at -416 and step 112.
			RecordsStat rs = new RecordsStat(game, scrollView, names[i], values[i], 339, -32 - (i * 72));
			scrollView.AddItem(rs);
		}

		scrollView.AddItem(new RecordsLine(scrollView, 339, -32 - (names.Count * 72)));

		for (int i = 0; i < 4; i++) {
			RecordsSkill rs = new RecordsSkill(game, scrollView, i, 116, -32 - ((names.Count + 1) * 72) - 24 - (i * 112));
			scrollView.AddItem(rs);
		}

		names.Clear();
		values.Clear();

		

		// The scroll range is set by a fixed height rather than computed from the rows.
		scrollView.listHeight = 850f;

		game.ui.Load("ui_records");

		UITextPro title = game.ui.GetTextElement("title");
		title.SetFont("regular");
	}

	public override void Update() {
		// Scrollview

		swipeView.Update();

		scrollView.Update();

		// Checking if user reached the first or last kindergarten to maybe disable buttons

		if(swipeView.currentIndex != kindergartenIndex) {
			int oldKindergartenIndex = kindergartenIndex;
			kindergartenIndex = swipeView.currentIndex;
			int count = swipeView.GetItemCount();

			if(kindergartenIndex == 0) {
				game.ui.EnableButton("swipe_records", -1, false, "Reference/o_triangle_l3");
			}

			if(kindergartenIndex == count - 1) {
				game.ui.EnableButton("swipe_records", 1, false, "Reference/o_triangle_r3");
			}

			if(oldKindergartenIndex == 0) {
				game.ui.EnableButton("swipe_records", -1, true, string.Empty);
			}

			if(oldKindergartenIndex == count - 1) {
				game.ui.EnableButton("swipe_records", 1, true, string.Empty);
			}
		}
	}

	/// <summary>
	/// Moves the swipe view by amount cards, with the sign as the direction the arrow buttons use.
	/// </summary>
	public void Scroll(int amount) {
		swipeView.Scroll(amount);
	}

	public override void Destroy() {
		swipeView.Destroy();
		scrollView.Destroy();

		titleKindergartens.Destroy();

		// Sprites are destroyed from last to first, then the list is cleared.
		for(int i = instances.Count - 1; i >= 0; i--) {
			instances[i].Destroy();
		}
		instances.Clear();
	}
}
