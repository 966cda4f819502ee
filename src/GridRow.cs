/*
 * Builds one row of Stage.GRIDWIDTH cells. In strata past 0, each cell gets empty space or one of
 * three hardness levels by weighted random pick, or by a pattern code where a pattern covers it.
 * Cells with hardness get a block, which may hide a haniwa. Stratum 0 rows stay empty, and
 * SetTutorialRow refills cells that already exist.
 */
using UnityEngine;

public class GridRow {

	Game game;
	Stage stage;

	int index;
	GridCell[] cells;
	int[] hardness;

	/// <summary>
	/// Scratch state shared with UsePattern and reset for each cell.
	/// </summary>
	float rand;
	int k;
	int cellHardness;
	bool placeHaniwa;
	bool haniwaRare;

	public GridRow(Game game, Stage stage, int index, string[] pattern = null, int patternPos = 0) {
		this.game = game;
		this.stage = stage;

		this.index = index;
		this.cells = new GridCell[Stage.GRIDWIDTH];

		if(stage.stratum > 0) {
			// Index 0 is empty space; indexes 1 to 3 are the stratum's hardness and the next two.
			this.hardness = new int[4];
			float[] weights = new float[4];

			this.hardness[0] = 0;
			this.hardness[1] = stage.stratum;
			this.hardness[2] = stage.stratum + 1;
			this.hardness[3] = stage.stratum + 2;

			float totalWeight = 0;
			for(int i = 0; i < 4; i++) {
				if(i == 0) {
					// The row right after the stratum-0 rows has no empty cells.
					if (stage.stratum == 1 && index == game.stageLoader.GetStratumRows(stage.area, 0) + 1) {
						weights[0] = 0;
					} else {
						weights[0] = game.stageLoader.GetStratumSpaceWeight(stage.area, stage.stratum);
					}
				} else {
					weights[i] = stage.blockWeight[i-1];
				}
				totalWeight += weights[i];
			}

			for(int i = 0; i < Stage.GRIDWIDTH; i++) {
				cells[i] = new GridCell(game, this, i, index, stage.stratum);

				this.cellHardness = 0;
				this.placeHaniwa = false;
				this.haniwaRare = false;

				// Pattern codes cover columns patternPos through patternPos + pattern.Length - 1;
				// other columns are random.
				if(pattern != null && i >= patternPos && i < patternPos + pattern.Length) {
					UsePattern(pattern, i, patternPos);
				} else {
					rand = UnityEngine.Random.Range(0.0f, totalWeight);
					k = 0;
					float l = weights[0];
					while(l < rand) {
						k++;
						l += weights[k];
					}
					cellHardness = this.hardness[k];

					// haniwaWeight is a 0 to 1 chance, and it matters only if a block is placed.
					placeHaniwa = UnityEngine.Random.Range(0f, 1f) < stage.haniwaWeight;
				}

				if (this.cellHardness > 0) {
					Block block = (Block) cells[i].PlaceBlock(stage, this.cellHardness);

					if(placeHaniwa) {
						block.SetHaniwa(haniwaRare);
					}
				}
			}
		} else {
			for(int i = 0; i < Stage.GRIDWIDTH; i++) {
				cells[i] = new GridCell(game, this, i, index, stage.stratum);
			}
		}
	}

	public void SetTutorialRow(string[] pattern) {
		hardness = new int[4];
		hardness[0] = 0;
		hardness[1] = 1;
		hardness[2] = 2;
		hardness[3] = 3;

		for (int i = 0; i < Stage.GRIDWIDTH; i++) {
			cellHardness = 0;
			placeHaniwa = false;
			haniwaRare = false;
			UsePattern(pattern, i, 0);
			if (cellHardness > 0) {
				Block block = (Block) cells[i].PlaceBlock(stage, cellHardness);

				if(placeHaniwa) {
					block.SetHaniwa(haniwaRare);
				}
			}
		}
	}

	/// <summary>
	/// s gives base hardness, n gives hardness[1] or [2] through PickOne, and b gives one above the
	/// top hardness, up to HARDNESS_MAX. h hides a haniwa in a base block, H also asks for the rare
	/// one when more than one haniwa can appear, and e or any other code leaves the cell empty.
	/// </summary>
	public void UsePattern(string[] pattern, int i, int patternPos) {
		switch (pattern[i - patternPos]) {
			case "s": {
				cellHardness = hardness[1];
				break;
			}
			case "n": {
				cellHardness = hardness[Logic.Utils.PickOne(1, 1, 2)];
				break;
			}
			case "b": {
				cellHardness = Mathf.Min(hardness[3] + 1, Block.HARDNESS_MAX);
				break;
			}
			case "H": {
				if(game.haniwaAppearanceLoader.GetHaniwas(stage.area, stage.stratum, false, true).Count > 1) {
					haniwaRare = true;
				}
				goto case "h";
			}
			case "h": {
				cellHardness = hardness[1];
				placeHaniwa = true;
				break;
			}
			case "e": {
				break;
			}
		}
	}

	public GridCell GetCell(int i) {
		return cells[i];
	}

	public void Destroy() {
		for(int i = 0; i < Stage.GRIDWIDTH; i++) {
			cells[i].Destroy();
		}
	}
}
