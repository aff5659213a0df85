namespace ExcelLibInterop
{
  /// <summary>
  /// What of the copied cells a paste special brings over, as the paste options hand it to the engine.
  /// </summary>
  public enum EDocComponent
  {
    DOC_COMPONENT_ALL,
    DOC_COMPONENT_FORMULA,
    DOC_COMPONENT_VALUE,
    DOC_COMPONENT_FORMAT,
    DOC_COMPONENT_COMMENT,
    DOC_COMPONENT_VALIDATION,
    DOC_COMPONENT_COLUMN_WIDTH,
    DOC_COMPONENTS_FORMULA_AND_NUMBER_FORMAT,
    DOC_COMPONENTS_VALUE_AND_NUMBER_FORMAT
  }
}
