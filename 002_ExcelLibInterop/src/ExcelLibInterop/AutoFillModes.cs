namespace ExcelLibInterop
{
  /// <summary>
  /// Which kinds of auto fill the engine can apply to the range that the fill handle covers (ExcelLib.GetAutoFillModes).
  /// </summary>
  public class AutoFillModes
  {
    public bool CanFillSeries;

    public bool CanFillDays;

    public bool CanFillWeekdays;

    public bool CanFillMonths;

    public bool CanFillYears;

    public bool CanFillLinearTrend;

    public bool CanFillGrowthTrend;
  }
}
