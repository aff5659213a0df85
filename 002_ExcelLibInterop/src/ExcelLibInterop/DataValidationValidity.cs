namespace ExcelLibInterop
{
  /// <summary>
  /// The engine's answer to whether a data validation rule can be set on the selection: valid, or why not.
  /// </summary>
  public enum DataValidationValidity
  {
    Valid,
    Invalid_SolveOrder,
    Invalid_MustEnterSource,
    Invalid_ListWarning,
    Invalid_DangeorousValue,
    NotAFormulaString
  }
}
