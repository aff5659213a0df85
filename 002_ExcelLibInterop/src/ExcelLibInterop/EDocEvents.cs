namespace ExcelLibInterop
{
  /// <summary>
  /// The kinds of document event the spreadsheet engine raises to its events subscriber.
  /// </summary>
  public enum EDocEvents
  {
    evtDocLoaded,
    evtGenericCallback,
    evtLongFunctionCall,
    evtAsyncTaskFinished,
    evtObjectSelected,
    evtFmlUpdate,
    evtFormulaError,
    evtProgressShow,
    evtProgressHide,
    evtProgressIncrement,
    evtProgressFill,
    evtCellsNeedsRedraw,
    evtActiveSheet,
    evtSheetInserted,
    evtSheetDeleted,
    evtSheetRenamed,
    evtSheetVisiblityChanged,
    evtRtlViewChanged,
    evtCopyCutRangeChanged,
    evtClipboardChanged,
    evtFiltersChanged,
    evtFilterApplied,
    evtNamesChanged,
    evtPrintOptionsChanged,
    evtComment,
    evtDataValidationTouched,
    evtDataValidationsUpdated,
    evtErrorCheckShown
  }
}
