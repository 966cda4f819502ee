/*
 * Exercises digging, haniwa rewards and the level-up cost directly on game objects instead of
 * through scripted runs. The live-game tests build a fresh stage with LiveGame.NewStage, call
 * Destroy on a cell before PlaceBlock so the block goes onto empty ground, and destroy the stage
 * when done. Hardness reads the private hardness field by reflection so a test can follow it dig
 * by dig. LevelUpCostTests uses its own BareGame, so it changes no shared state.
 */
using System.Reflection;
using Xunit;

[Collection("live game")]
public class DigRulesTests {
	static int Hardness(Block block) {
		return (int)typeof(Block).GetField("hardness", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(block);
	}

	[Fact]
	public void BlockLosesLifeByLevelAndHardnessStepsDownToBreaking() {
		Game game = LiveGame.game;
		Stage stage = LiveGame.NewStage(1);
		GridCell cell = stage.GetCell(0, 8);
		cell.Destroy();
		Block block = (Block)cell.PlaceBlock(stage, 3);

		// Area 1 blocks have no defense and life thresholds 0, 1, 3, 6, 10: a hardness 3 block
		// starts at 9 and loses 1 a dig at level 1.
		int[] hardnessAfterDig = { 3, 3, 3, 3, 3, 2, 2, 1 };
		foreach (int expected in hardnessAfterDig) {
			block.Dig(1, 0, 1);
			Assert.Equal(expected, Hardness(block));
		}
		// The ninth dig at level 1 takes the last life: the block breaks and leaves the cell's
		// gridObject null.
		block.Dig(1, 0, 1);
		Assert.Null(cell.gridObject);

		GridCell cell2 = stage.GetCell(1, 8);
		cell2.Destroy();
		cell2.PlaceBlock(stage, 3);
		((Block)cell2.gridObject).Dig(10, 0, 1);
		Assert.Null(cell2.gridObject);
		stage.Destroy();
	}

	[Fact]
	public void BlockHoldingAHaniwaReleasesItAndItIsCollected() {
		Game game = LiveGame.game;
		Stage stage = LiveGame.NewStage(1);
		GridCell cell = stage.GetCell(2, 8);
		cell.Destroy();
		Block block = (Block)cell.PlaceBlock(stage, 1);
		// SetHaniwa puts a haniwa in the block; a level 99 dig breaks it at once, releasing the
		// haniwa, counting it as got, adding it to haniwaCollected and paying coins.
		block.SetHaniwa();
		long coins = game.Coins;
		int collected = game.saveDataManager.saveData.haniwaGetCount;

		block.Dig(99, 0, 1);

		Assert.False(block.HoldsHaniwa());
		Assert.Equal(collected + 1, game.saveDataManager.saveData.haniwaGetCount);
		Assert.NotEmpty(game.saveDataManager.saveData.haniwaCollected);
		Assert.True(game.Coins > coins);
		stage.Destroy();
	}

	[Fact]
	public void ASidewaysStepOntoGroundTakesThePlayersInstanceAlong() {
		Stage stage = LiveGame.NewStage(1);
		Player player = stage.player;
		GridCell next = stage.GetCell(player.GetCell().col + 1, player.GetCell().row);
		// The cell to the player's right is emptied and the one below it gets a block, so the step
		// lands on ground instead of a fall.
		next.Destroy();
		stage.GetCell(next.col, next.row + 1).Destroy();
		stage.GetCell(next.col, next.row + 1).PlaceBlock(stage, 1);
		LiveGame.Run(1);

		Assert.True(player.Move(1, 0));
		// Eight updates finish the step; then the player's cell and its instance's X both match
		// the new column, to two decimals.
		for (int i = 0; i < 8; i++) player.Update();

		Assert.Equal(next, player.GetCell());
		Assert.Equal(stage.GetX(next.col), player.GetInstance().X, 2);
		stage.Destroy();
	}

	[Fact]
	public void HaniwaRewardGrowsAtItsCoinUpLevels() {
		Game game = LiveGame.game;
		// The first haniwa is worth 10 and doubles at level 3, then is worth four times at 12.
		int[] levels = { 1, 2, 3, 11, 12, 999 };
		int[] rewards = { 10, 10, 20, 20, 40, 40 };
		for (int i = 0; i < levels.Length; i++) {
			game.PlayerLevel = levels[i];
			Assert.Equal(rewards[i], game.haniwaLoader.GetHaniwaReward(1));
		}
		// The second argument picks the coin-up step directly: 0 gives the base 10 and 2 the
		// fourfold 40.
		Assert.Equal(10, game.haniwaLoader.GetHaniwaReward(1, 0));
		Assert.Equal(40, game.haniwaLoader.GetHaniwaReward(1, 2));
		// PlayerLevel belongs to the shared game, so it goes back to 1.
		game.PlayerLevel = 1;
	}
}

public class LevelUpCostTests {
	[Fact]
	public void LevelUpCostGrowsEightPercentRoundedToTwoDigits() {
		Game game = BareGame.At(System.DateTime.Now);
		int[] levels = { 1, 2, 4, 10, 30, 60 };
		// 100 * 1.08^(level-1), floored, then rounded to two significant digits, halves to even
		// (125 gives 120).
		int[] costs = { 100, 110, 120, 200, 930, 9400 };
		// Level 10: 100 × 1.08^9 = 199.9, floored 199, rounded 200; level 60: 9375 rounds to 9400;
		// level 4: 125.97 floors to 125 and rounds to even 120.
		for (int i = 0; i < levels.Length; i++) {
			game.PlayerLevel = levels[i];
			Assert.Equal(costs[i], game.GetLevelUpCost());
		}
	}
}
