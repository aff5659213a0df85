namespace ExcelLibInterop
{
  /// <summary>
  /// What a data validation rule allows in its cells, as the engine takes it.
  /// </summary>
  public enum DVType
  {
    NoneOrNotApplicable,
    Any,
    Whole,
    Decimal,
    List,
    Date,
    Time,
    TextLength,
    Custom
  }
}
