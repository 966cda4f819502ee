/*
 * Base for anything in a grid cell; Destroy clears the cell and the instance, which subclasses
 * must create.
 */
using Logic;

public class GridObject {

	protected Stage stage;
	protected GridCell currentCell;
	protected Instance instance;

	public GridObject(Stage stage, GridCell cell) {
		this.stage = stage;
		this.currentCell = cell;
		this.instance = null;
	}

	public virtual void Destroy() {
		currentCell.gridObject = null;
		instance.Destroy();
		instance = null;
	}
}
