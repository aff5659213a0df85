namespace ExcelLibInterop
{
  /// <summary>
  /// How the engine fills cells: an auto fill's choices from the fill handle's menu (a series, days, weekdays, months,
  /// years, a linear or growth trend) and the fill commands' directions. The menu's commands carry them as numbers.
  /// </summary>
  public enum FillOptions
  {
    xlFillDefault,
    xlFillDays,
    xlFillWeekdays,
    xlFillMonths,
    xlFillYears,
    xlFillLinearTrend,
    xlFillGrowthTrend,
    FillDown,
    FillRight,
    FillUp,
    FillLeft
  }
}
