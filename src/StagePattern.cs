/// <summary>
/// Wraps a 2D grid; the first dimension is indexed by row and the second is returned as that row's
/// cells.
/// </summary>
public class StagePattern {
  private string[,] pattern;

  public StagePattern(string[,] pattern) {
    this.pattern = pattern;
  }

  public string[] GetRow(int row) {
    // Returns null when the row is out of range rather than throwing.
    if (row < 0 || row >= pattern.GetLength(0)) {
      return null;
    }
    string[] cells = new string[GetWidth()];
    for (int i = 0; i < GetWidth(); i++) {
      cells[i] = pattern[row, i];
    }
    return cells;
  }

  /// <summary>
  /// The pattern's width: the length of the second dimension, the number of cells in each row.
  /// </summary>
  public int GetWidth() {
    return pattern.GetLength(1);
  }
}
