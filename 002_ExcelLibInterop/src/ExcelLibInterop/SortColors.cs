using System.Collections.Generic;
using System.Windows.Media;

namespace ExcelLibInterop
{
  /// <summary>
  /// One cell fill found in the line being sorted: a solid Color, or a Gradient (then Color is null).
  /// </summary>
  public class SortFill
  {
    public Color? Color { get; set; }

    public Gradient Gradient { get; set; }
  }

  /// <summary>
  /// The colours that a sort by colour can put first or last in one row or column: the distinct fills (or font
  /// colours), and whether some cells have none.
  /// </summary>
  public class ColorsForSort
  {
    public bool HasNoColor { get; set; }

    public List<SortFill> Fills { get; set; } = new List<SortFill>();

    public List<Color> Colors { get; set; } = new List<Color>();
  }

  /// <summary>
  /// Which colours of a line a sort by cell colour lists: the cells' fills.
  /// </summary>
  public enum SortColorsOrder
  {
    Fill
  }

  /// <summary>
  /// The colour that a sort level puts first or last: no colour (IsNoColor), a solid Color, or a Gradient.
  /// </summary>
  public class SortCriteria
  {
    public bool IsNoColor { get; set; }

    public Color? Color { get; set; }

    public Gradient Gradient { get; set; }
  }
}

namespace ExcelLibInterop
{
  /// <summary>A custom sort of the selection, as the engine takes it: its levels in order, and whether the first row holds headings.</summary>
  public class SortOptions
  {
    public bool HasHeaders { get; set; }

    public System.Collections.Generic.List<SortLevelOptions> Levels { get; set; } = new System.Collections.Generic.List<SortLevelOptions>();
  }

  /// <summary>One level of a custom sort: the column (from the selection's first), what it sorts on, its order and, for a colour sort, the colour.</summary>
  public class SortLevelOptions
  {
    public int Index { get; set; }

    public SortType Type { get; set; }

    public bool Ascending { get; set; }

    public SortCriteria Criteria { get; set; }
  }
}
