/*
 * Drives the shop screens end to end. Each test boots the game on a prepared save folder and feeds
 * it a semicolon-separated script of waits, taps and screen dumps. It then checks the dumped
 * screens and the save written back. Every "screen" command adds one dump, and dumps are split on
 * "--\n", so screens[i] is the i-th dump in script order. The rule tests below change the shared
 * live game's save data in place and put back what other tests rely on. SaveRulesTests uses a bare
 * game of its own instead.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

public class ShoppingTests {
	const string TO_DOJO = "wait 4;tap 125 147;wait 4";
	const string LEVEL_UP = "tap 195 467";
	const string POPUP_OK = "tap 375 457";

	/// <summary>
	/// Every save starts with all tutorials marked done, so no tutorial overlay catches the
	/// scripted taps. The callback then adds the test's own fields.
	/// </summary>
	static string Save(Action<SaveDataManager.SaveData> more) {
		return SaveFile.Made(d => { SaveFile.AllTutorialsDone(d); more(d); });
	}

	/// <summary>
	/// Marks the haniwa as both collected count times and seen. The area-unlock checks in these
	/// tests depend on these counts.
	/// </summary>
	static void Collected(SaveDataManager.SaveData d, int id, int count) {
		d.haniwaCollected.Add(new SaveDataManager.HaniwaData { id = id, collected = count });
		d.haniwaSeen.Add(id);
	}

	[Fact]
	public void LevelUpTakesTheCostAndShowsTheUnlockPopupsInTurn() {
		// Starting at level 2 with 5000 coins, the three level-ups cost 110, 120 and 120, leaving
		// 4650 as asserted below. The first popup shows 5000 - 110 = 4,890.
		string folder = Save(d => { d.coins = 5000; d.playerLevel = 2; Collected(d, 1, 1); });
		string output = Boot.Run(folder, TO_DOJO + ";" + LEVEL_UP + ";wait 4;screen;" + POPUP_OK + ";wait 3;"
			+ LEVEL_UP + ";wait 3;" + LEVEL_UP + ";wait 4;screen;" + POPUP_OK + ";wait 3;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Coins up!\"", screens[0]);
		Assert.Contains("text \"4,890\"", screens[0]);
		Assert.Contains("text \"Lv.3\" at (555, 1117)", screens[0]);
		// Lv.5 is reached on the third level-up, which brings the skill popup. Afterwards the save
		// holds the first skill at level 1.
		Assert.Contains("text \"New skill!\"", screens[1]);
		Assert.Contains("text \"Lv.5\" at (555, 1117)", screens[1]);
		// Once that popup is dismissed no other popup follows, and the label by the level-up
		// button reads 140.
		Assert.DoesNotContain("New skill!", screens[2]);
		Assert.Contains("text \"140\" at (195, 437)", screens[2]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Equal(5, saved.playerLevel);
		Assert.Equal(5000 - 110 - 120 - 120, saved.coins);
		Assert.Equal(1, saved.skillLevels[0]);

		// With only 50 coins the level-up button takes its disabled sprite, and tapping it logs no
		// level change to Tapjoy.
		string poor = Boot.Run(Save(d => d.coins = 50), TO_DOJO + ";screen;" + LEVEL_UP + ";wait 2");
		Assert.Contains("sprite Images/UI/Shop/d_btn_1up3 at (195, 467)", poor);
		Assert.DoesNotContain("Tapjoy Set User Level", poor);
	}

	[Fact]
	public void PurchasesAnswerUnpaidAndGrantNothing() {
		string folder = Save(d => d.coins = 500);
		// The script first opens and confirms the paid level-up offer, which declines and leaves
		// Lv.1, and then does a coin level-up to 2. Next it opens the item shop, opens and cancels
		// the store_item_2 popup, and finally confirms the set.
		string output = Boot.Run(folder, TO_DOJO + ";tap 555 467;wait 2;screen;tap 505 582;wait 3;screen;" + LEVEL_UP + ";wait 2;"
			+ "tap 375 52;wait 3;tap 585 797;wait 2;screen;tap 245 582;wait 2;screen;tap 375 217;wait 2;tap 505 582;wait 3");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"OK\\n(USD 0.99)\"", screens[0]);
		Assert.Contains("Purchasing Error: PaymentDeclined", screens[1]);
		Assert.Contains("text \"Lv.1\" at (555, 1117)", screens[1]);
		Assert.Contains("Tapjoy Set User Level: 2", output);
		Assert.Contains("purchase popup productId: store_item_2", screens[2]);
		Assert.DoesNotContain("productId", screens[3]);
		// There are exactly two declines, because the cancelled item popup makes no purchase
		// attempt.
		Assert.Equal(2, Regex.Matches(output, "Purchasing Error: PaymentDeclined").Count);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Equal(2, saved.playerLevel);
		// Declined payments grant no toys, so level 2 comes from the coin level-up alone.
		Assert.Empty(saved.purchasedToys);

		// A save that already owns HalfCoolDownTime shows that item as sold out in its disabled
		// sprite, and the set button also switches to its "3" sprite. Other prices still display.
		string owned = Boot.Run(Save(d => d.purchasedToys.Add(RouletteItem.Types.HalfCoolDownTime)), TO_DOJO + ";tap 375 52;wait 3;screen");
		Assert.Contains("sprite Images/UI/Shop/t_btn_item3 at (585, 797)", owned);
		Assert.Contains("text \"Sold out\" at (585, 797)", owned);
		Assert.Contains("sprite Images/UI/Shop/t_btn_set3 at (375, 217)", owned);
		Assert.Contains("text \"USD 0.99\" at (585, 627)", owned);
	}

	[Fact]
	public void SkillsUnlockedByLevelAreUsedInTheStageThenCoolDown() {
		// With both first skills at level 1 their buttons appear in the stage. Tapping each plays
		// its animation, and the later dump shows countdowns of 15 and 30 minutes.
		string folder = Save(d => { d.skillLevels[0] = 1; d.skillLevels[1] = 1; });
		string output = Boot.Run(folder, "wait 4;tap 375 197;wait 4;screen;tap 141 107;wait 1;screen;tap 297 107;wait 1;screen;wait 12;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("sprite Images/Skills/g_btn_skill_p at (141, 107)", screens[0]);
		Assert.Contains("sprite Images/Skills/g_btn_skill_s at (453, 107)", screens[0]);
		Assert.Contains("skeleton Spine/skill_lvup/skill_lvup_SkeletonData", screens[1]);
		Assert.Contains("skeleton Spine/scutin_timestop/scutin_timestop_SkeletonData", screens[2]);
		Assert.Contains("text \"15 min\" at (141, 87)", screens[3]);
		Assert.Contains("text \"30 min\" at (297, 87)", screens[3]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.True(saved.skillReadyDateTimes[0] > new DateTime(2000, 1, 1, 0, 14, 0));

		// Rebooting on the same folder still shows the 15-minute countdown and the p2 sprite, so
		// the cooldown comes back from the save.
		string later = Boot.Run(folder, "wait 4;tap 375 197;wait 4;screen");
		Assert.Contains("text \"15 min\" at (141, 87)", later);
		Assert.Contains("sprite Images/Skills/g_btn_skill_p2 at (141, 107)", later);
	}

	[Fact]
	public void CarpenterUnlocksTheNextAreaWhenTheTasksAreDone() {
		// Five of haniwa 1 and one of haniwa 3 meet the counts, and 5000 coins cover the 3,000
		// cost, leaving 2000. areaPlays 4 and stratumRecord 5 are set so the unlock can be seen
		// resetting them to 0 and 1.
		string folder = Save(d => { d.coins = 5000; Collected(d, 1, 5); Collected(d, 3, 1); d.areaPlays = 4; d.stratumRecord = 5; });
		string output = Boot.Run(folder, TO_DOJO + ";screen;tap 375 307;wait 6;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Done!\" at (595, 907)", screens[0]);
		Assert.Contains("text \"3,000\" at (375, 277)", screens[0]);
		Assert.Contains("text \"Ordinary Kindergarten\"", screens[1]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Equal(2, saved.currentArea);
		Assert.Equal(2000, saved.coins);
		Assert.Equal(0, saved.areaPlays);
		Assert.Equal(1, saved.stratumRecord);

		// With the same haniwa counts but only 100 coins, the carpenter button shows its locked
		// sprite.
		string poor = Boot.Run(Save(d => { d.coins = 100; Collected(d, 1, 5); Collected(d, 3, 1); }), TO_DOJO + ";screen");
		Assert.Contains("sprite Images/UI/Shop/d2_btn_lock at (375, 307)", poor);
	}

	[Fact]
	public void ShoppingTutorialsLeadToTheDojoAndTheCarpenterAndAreSaved() {
		// Only the intro tutorial is done, so the shopping tutorial runs. The centre taps advance
		// its dialogue, and the LEVEL_UP tap raises the level to 2.
		string folder = SaveFile.Made(d => { d.tutorialsCompleted.Add((int)Tutorial.Scenes.Intro); d.coins = 200; });
		Boot.Run(folder, "wait 5;tap 375 667;wait 2;tap 375 667;wait 2;tap 375 667;wait 3;tap 125 147;wait 4;"
			+ "tap 375 667;wait 3;tap 375 667;wait 3;" + LEVEL_UP + ";wait 4;tap 375 667;wait 3;tap 375 667;wait 3;tap 685 1227;wait 4");

		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		Assert.Contains((int)Tutorial.Scenes.Shopping, saved.tutorialsCompleted);
		Assert.Equal(2, saved.playerLevel);

		// With the shopping and coin-up tutorials done and the unlock requirements met, both the
		// second shopping tutorial and the unlock tutorial run and are recorded, and the area
		// moves to 2.
		string ready = SaveFile.Made(d => {
			d.tutorialsCompleted.AddRange(new[] { (int)Tutorial.Scenes.Intro, (int)Tutorial.Scenes.Shopping, (int)Tutorial.Scenes.HaniwaCoinUp });
			d.coins = 5000;
			Collected(d, 1, 5);
			Collected(d, 3, 1);
		});
		Boot.Run(ready, "wait 5;tap 375 667;wait 3;tap 375 667;wait 3;tap 375 667;wait 3;tap 375 667;wait 3;tap 125 147;wait 4;"
			+ "tap 375 667;wait 3;tap 375 667;wait 3;tap 375 307;wait 8");
		saved = SaveFile.Read(ready);
		Assert.Contains((int)Tutorial.Scenes.Shopping2, saved.tutorialsCompleted);
		Assert.Contains((int)Tutorial.Scenes.UnlockNextArea, saved.tutorialsCompleted);
		Assert.Equal(2, saved.currentArea);
	}
}

/// <summary>
/// Tests in the "live game" collection never run in parallel with each other. This matters because
/// they all change LiveGame.game.
/// </summary>
[Collection("live game")]
public class ShoppingRulesTests {
	[Fact]
	public void NextAreaNeedsBothHaniwaCountsAndTheCost() {
		Game game = LiveGame.game;
		SaveDataManager.SaveData data = game.saveDataManager.saveData;
		data.currentArea = 1;
		data.coins = 2999;
		data.haniwaCollected.Clear();
		data.haniwaCollected.Add(new SaveDataManager.HaniwaData { id = 1, collected = 9 });
		// Nine of haniwa 1 alone is not enough, since haniwa 3 is also needed. Passing false
		// leaves out the coin check, so adding haniwa 3 then suffices. The default call also needs
		// 3000 coins, so it fails at 2999.
		Assert.False(game.GetNextAreaUnlockable(false));

		data.haniwaCollected.Add(new SaveDataManager.HaniwaData { id = 3, collected = 1 });
		Assert.True(game.GetNextAreaUnlockable(false));
		Assert.False(game.GetNextAreaUnlockable());
		data.coins = 3000;
		Assert.True(game.GetNextAreaUnlockable());

		// At the last area there is nothing to unlock. currentArea goes back to 1 because the game
		// is shared.
		data.currentArea = Game.MAX_AREAS;
		Assert.False(game.GetNextAreaUnlockable(false));
		data.currentArea = 1;
	}

	[Fact]
	public void PriceStringsBeforeTheStoreIsReadyAndForUnknownItems() {
		// This IAPManager is built without running any constructor or field initialiser, so the
		// store never became ready and prices read as "?".
		IAPManager notReady = (IAPManager)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(IAPManager));
		Assert.Equal("?", notReady.GetPriceString("store_levelup"));

		// The manager on the live Main object is ready: a known product gives its price, and an
		// unknown one gives "???".
		IAPManager ready = UnityEngine.GameObject.Find("Main").GetComponent<Main>().iapManager;
		Assert.Equal("USD 0.99", ready.GetPriceString("store_levelup"));
		Assert.Equal("???", ready.GetPriceString("no_such_item"));
	}
}

public class SaveRulesTests {
	[Fact]
	public void ToyIsPurchasedOnceAndCoinsNeverGoNegative() {
		SaveDataManager save = BareGame.At(DateTime.Now).saveDataManager;

		// A second purchase of the same toy returns false and adds nothing, so each list holds a
		// single entry.
		Assert.True(save.PurchaseToy(RouletteItem.Types.SkipMovie));
		Assert.False(save.PurchaseToy(RouletteItem.Types.SkipMovie));
		Assert.Single(save.saveData.purchasedToys);
		Assert.Single(save.saveData.activeRouletteItems);

		save.saveData.coins = 50;
		save.ConsumeCoins(0);
		Assert.Equal(50, save.saveData.coins);
		// Taking 80 from 50 stops at 0 instead of going to -30.
		save.ConsumeCoins(80);
		Assert.Equal(0, save.saveData.coins);
	}
}

[Collection("live game")]
public class PaidPurchaseTests {
	[Fact]
	public void EvenAPaidPurchaseGrantsNothingWhenTheReceiptCheckRefuses() {
		Game game = LiveGame.game;
		IAPManager store = UnityEngine.GameObject.Find("Main").GetComponent<Main>().iapManager;
		// With PaidForTest set, the payment side succeeds, so only the receipt check can refuse
		// the purchase.
		UnityEngine.Purchasing.UnityPurchasing.PaidForTest = true;
		// Receipts are checked on the phones only.
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
		bool granted = false;
		System.IO.TextWriter console = Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		// Console output is captured so the verifier's refusal line can be read.
		Console.SetOut(log);
		try {
			store.Purchase("store_item_1", () => granted = true);
			LiveGame.Run(1);
		} finally {
			Console.SetOut(console);
			Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
			UnityEngine.Purchasing.UnityPurchasing.PaidForTest = false;
			store.Finish();
		}
		// Because the receipt is refused, the grant callback never runs and the toy checked here
		// is not added.
		Assert.Contains("ERROR: POST appleVerifier.js refused", log.ToString());
		Assert.False(granted);
		Assert.DoesNotContain(RouletteItem.Types.SkipMovie, game.saveDataManager.saveData.purchasedToys);
	}
}
