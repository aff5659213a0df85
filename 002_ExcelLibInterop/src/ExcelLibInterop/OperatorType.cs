namespace ExcelLibInterop
{
  /// <summary>
  /// How a data validation rule compares a cell's value with its one or two bounds.
  /// </summary>
  public enum OperatorType
  {
    BetweenXandY,
    NotBetweenXandY,
    Equal,
    NotEqual,
    GreaterThan,
    LessThan,
    GreaterThanOrEqual,
    LessThanOrEqual
  }
}
