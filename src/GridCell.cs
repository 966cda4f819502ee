/*
 * One grid position with its column, row and stratum, holding at most one GridObject. The Place
 * methods replace that reference without destroying the old object, and Destroy destroys whatever
 * object is held.
 */
using UnityEngine;

public class GridCell {

	public int col;
	public int row;
	public int stratum;
    public GridObject gridObject;
	public GridRow gridRow;

	private Game game;

	public GridCell(Game game, GridRow gridRow, int col, int row, int stratum) {
		this.game = game;
		this.gridRow = gridRow;
		this.col = col;
		this.row = row;
		this.stratum = stratum;
        this.gridObject = null;
	}

	public GridObject PlaceBlock(Stage stage, int hardness) {
		gridObject = new Block(game, stage, this, hardness);
		return gridObject;
	}

	public GridObject PlaceHaniwa(Stage stage, int id) {
		gridObject = new Haniwa(game, stage, this, id);
		return gridObject;
	}

	public void Destroy() {
		if (gridObject != null) {
			gridObject.Destroy();
		}
	}
}
