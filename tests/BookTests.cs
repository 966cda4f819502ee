/*
 * Drives the game through scripted taps and waits against prepared save folders, then checks the
 * text, sprites and log lines in each screen dump, plus one direct check of the haniwa ordering
 * rule. Save builds a save with every tutorial done and the review already requested, so no prompt
 * covers the book, and then lets each test add collected or seen haniwa through Collected.
 * Boot.Run returns the whole output, and dumps are separated by "--\n", so screens[n] is the dump
 * of the n-th screen command. BookRulesTests instead changes the shared live game's haniwa data by
 * reflection and must put it back before asserting.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Xunit;

public class BookTests {
	/// <summary>
	/// Reaches the book from the title; every book test starts its script with it.
	/// </summary>
	const string TO_BOOK = "wait 4;tap 625 147;wait 4";

	/// <summary>
	/// Adds one entry per id, so a repeated id gives a duplicate entry, which the cut-in test
	/// relies on.
	/// </summary>
	static void Collected(SaveDataManager.SaveData d, params int[] ids) {
		foreach (int id in ids) d.haniwaCollected.Add(new SaveDataManager.HaniwaData { id = id, collected = 1 });
	}

	static string Save(Action<SaveDataManager.SaveData> more) {
		// more runs last, so a test can override anything AllTutorialsDone set.
		return SaveFile.Made(d => { SaveFile.AllTutorialsDone(d); d.reviewRequested = true; more(d); });
	}

	[Fact]
	public void BookShowsEveryHaniwaInOrderAndPagesThrough() {
		string folder = Save(d => { Collected(d, 1, 2); d.haniwaSeen.AddRange(new[] { 1, 2 }); });
		// Seven dumps: the first page, two turns with the right arrow at (695, 1008), a tap on the
		// first slot, a tap that opens its cut-in, the book again after share (190, 67) and close
		// (560, 67), then 23 more right taps.
		string output = Boot.Run(folder, TO_BOOK + ";screen;tap 695 1008;wait 2;screen;tap 695 1008;wait 2;screen;tap 196 631;wait 2;screen;"
			+ "tap 375 868;wait 3;screen;tap 190 67;wait 7;tap 560 67;wait 3;screen;" + string.Concat(Enumerable.Repeat("tap 695 1008;wait 1;", 23)) + "screen", platform: "Android");
		string[] screens = output.Split("--\n");

		// Two of the 24 haniwa are collected: 2 / 24 = 8.33%, floored to 8%.
		Assert.Contains("text \"Complete: 8%\"", screens[0]);
		Assert.Contains("text \"Plain Haniwa\" at (375, 1160)", screens[0]);
		// The left arrow is o_triangle_l3 on the first page but o_triangle_l once the book has
		// turned (screens[1]).
		Assert.Contains("sprite Images/UI/Reference/o_triangle_l3 at (55, 1008)", screens[0]);
		Assert.Contains("text \"1\" at (91, 631)", screens[0]);
		Assert.Contains("text \"2\" at (393, 631)", screens[0]);
		Assert.Contains("sprite Images/Haniwa/dancer at (453, 631)", screens[0]);
		Assert.Contains("sprite Images/Haniwa/haniwa_silhouette_face at (151, 539)", screens[0]);
		Assert.Contains("sprite Images/Reference/z_lock at (261, 539)", screens[0]);
		Assert.Contains("text \"Dancing Haniwa\" at (375, 1160)", screens[1]);
		Assert.Contains("sprite Images/UI/Reference/o_triangle_l at (55, 1008)", screens[1]);
		// Beyond the collected haniwa the name is hidden as ??? and no z_btn_kwsk button is drawn.
		Assert.Contains("text \"???\" at (375, 1160)", screens[2]);
		Assert.DoesNotContain("z_btn_kwsk", screens[2]);
		Assert.Contains("text \"Plain Haniwa\" at (375, 1160)", screens[3]);
		Assert.Contains("skeleton Spine/Haniwa/cutin_plain/cutin_plain_SkeletonData", screens[4]);
		// Log lines can land in any dump, so the share messages are checked against the whole
		// output.
		Assert.Contains("attempt twitter gif share\nNo twitter session -> Init()\nTwitter: ", output);
		Assert.DoesNotContain("cutin_plain", screens[5]);
		Assert.Contains("text \"Haniwa Book\"", screens[5]);
		Assert.Contains("sprite Images/UI/Reference/o_triangle_r3 at (695, 1008)", screens[6]);
	}

	[Fact]
	public void CompletionIsTheFlooredShareOfOpenHaniwa() {
		// 23 of 24 collected: 95.83%, floored to 95.
		string output = Boot.Run(Save(d => { Collected(d, Enumerable.Range(1, 23).ToArray()); d.haniwaSeen.AddRange(Enumerable.Range(1, 23)); }), TO_BOOK + ";screen");
		Assert.Contains("text \"Complete: 95%\"", output);
	}

	[Fact]
	public void RecordsShowAreaCardsStatsAndSkills() {
		string folder = Save(d => { d.currentArea = 2; d.plays = 1233; d.skillLevels[0] = 2; });
		// The tab at (375, 33) switches between book and records, the left tap at (55, 954) steps
		// back from area 2's card to area 1's, and (693, 1282) leaves to the title.
		string output = Boot.Run(folder, TO_BOOK + ";tap 375 33;wait 4;screen;tap 55 954;wait 2;screen;tap 375 33;wait 3;screen;tap 693 1282;wait 4;screen");
		string[] screens = output.Split("--\n");

		Assert.Contains("text \"Records\" at (375, 1282)", screens[0]);
		Assert.Contains("sprite Images/Kindergarten/k_photo_2usually", screens[0]);
		Assert.Contains("text \"Ordinary Kindergarten\"", screens[0]);
		Assert.Contains("text \"Times dug\"", screens[0]);
		// Times dug counts the plays and this one.
		Assert.Contains("text \"1,234\" at (559, 659)", screens[0]);
		Assert.Contains("text \"Power Up\"", screens[0]);
		Assert.Contains("text \"Lv.2\"", screens[0]);
		Assert.Contains("sprite Images/Kindergarten/k_photo_1shabby", screens[1]);
		Assert.Contains("text \"Shabby Kindergarten\"", screens[1]);
		Assert.Contains("text \"Haniwa Book\" at (375, 1282)", screens[2]);
		Assert.Contains("sprite Images/UI/title_board", screens[3]);
	}

	[Fact]
	public void NewHaniwaCutInsOneAtATimeShareAndAreSeenOnce() {
		// The first haniwa stands twice in the collected list, so it gets two cut-ins; they come in
		// random order.
		string folder = Save(d => Collected(d, 1, 1, 2));
		// Three cut-ins need three OK taps at (560, 67); after the last the roulette is showing.
		string output = Boot.Run(folder, "wait 9;screen;tap 190 67;wait 1;screen;wait 6;screen;tap 560 67;wait 5;screen;tap 560 67;wait 5;tap 560 67;wait 4;screen",
			platform: "IPhonePlayer");
		string[] screens = output.Split("--\n");

		Assert.Contains("3 new haniwa!", screens[0]);
		Assert.Contains("sprite Images/UI/HaniwaCutIn/c_btn_share3 at (190, 67)", screens[1]);
		Assert.Matches("Share: (Plain|Dancing) Haniwa", screens[2]);
		Assert.Contains("sprite Images/UI/HaniwaCutIn/c_btn_ok at (560, 67)", screens[2]);
		// The path logged when the share is saved must name a file that exists.
		string gif = System.Text.RegularExpressions.Regex.Match(output, "On saved, path: (.*)").Groups[1].Value;
		Assert.True(System.IO.File.Exists(gif));
		Assert.Matches("text \"(Plain|Dancing) Haniwa\" at \\(375, 412\\)", screens[3]);
		Assert.Contains("text \"Roulette\"", screens[4]);
		SaveDataManager.SaveData saved = SaveFile.Read(folder);
		// Haniwa 1 was collected twice but is marked seen once; the order of the list is not
		// fixed, so it is sorted first.
		Assert.Equal(new[] { 1, 2 }, saved.haniwaSeen.OrderBy(i => i));
	}
}

/// <summary>
/// Tests in the "live game" collection share LiveGame.game and run one at a time, so each puts back
/// what it changes.
/// </summary>
[Collection("live game")]
public class BookRulesTests {
	[Fact]
	public void HaniwaAreOrderedByTheirOrderThenByFilePlace() {
		HaniwaLoader loader = LiveGame.game.haniwaLoader;
		// haniwaData is private, so it is read by reflection; index 0 of haniwas is skipped
		// throughout.
		object data = typeof(HaniwaLoader).GetField("haniwaData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loader);
		IList haniwas = (IList)data.GetType().GetField("haniwas").GetValue(data);
		FieldInfo order = haniwas[1].GetType().GetField("order");
		// Keeps every order value so it can be written back, or later tests would see the changed
		// order.
		int[] saved = Enumerable.Range(1, haniwas.Count - 1).Select(i => (int)order.GetValue(haniwas[i])).ToArray();
		Assert.Equal(Enumerable.Range(1, 24), loader.GetHaniwasOrdered());

		// Orders 30, 5 and 5 with the rest as saved: the tie at 5 keeps file place, 2 before 3,
		// after haniwa 4, and 30 puts haniwa 1 last.
		order.SetValue(haniwas[1], 30);
		order.SetValue(haniwas[2], 5);
		order.SetValue(haniwas[3], 5);
		int[] ordered = loader.GetHaniwasOrdered().ToArray();
		// Restores before asserting, so a failed assertion cannot leave the shared data changed.
		for (int i = 1; i < haniwas.Count; i++) order.SetValue(haniwas[i], saved[i - 1]);

		Assert.Equal(new[] { 4, 2, 3, 5 }, ordered.Take(4));
		Assert.Equal(1, ordered.Last());
	}
}
