using System.Windows.Media.Imaging;

namespace ExcelLibInterop
{
  /// <summary>
  /// The spreadsheet engine's callbacks into the program that shows its document: the engine calls these members
  /// when sheets, selection, objects, files or messages change; the program derives its viewer from this class and
  /// hands it to the engine.
  /// </summary>
  public abstract class Viewer
  {
    public abstract int SelectedSheet { get; set; }

    public abstract void allowSave(bool allow);

    public abstract void analyticsLogAddName();

    public abstract void analyticsLogDeleteName();

    public abstract void analyticsLogFilterAction(bool addFilter);

    public abstract void analyticsLogOpenChart(int chartType);

    public abstract void analyticsLogModifyName();

    public abstract void cfRulesChanged();

    public abstract void chartInserted(int sheet, int chartIndex);

    public abstract void chartRemoved(int sheet, int chartIndex);

    public abstract void closeSheet(int index);

    public abstract void commandDidExecute(int cmdType);

    public abstract void documentModified(int numExecutes);

    public abstract string getLocalizedString(string key);

    public abstract void reportError(string message, string title);

    public abstract void getPropsForLoadedFile(ref string path, ref string displayName);

    public abstract void getCurrentFileProps(ref string a_fpath, ref string a_fname);

    public abstract int getPropsForSaveFile(ref string path);

    public abstract void imageInserted(int sheet, int imgIndex);

    public abstract void imagePositionChanged(int sheet, int imgIndex);

    public abstract void imageRemoved(int sheet, int imgIndex);

    public abstract void imageRotationChanged(int sheet, int imgIndex, int angle);

    public abstract void insertSheet(int index, string name);

    public abstract bool centerActiveCell();

    public abstract void makeSelectionVisible(int sheet);

    public abstract void recalculateSelectionRect(int sheet);

    public abstract void recreateSheetsScrollBar();

    public abstract void redrawChart(int sheet, int chartIndex);

    public abstract void redrawViewItem(int sheet, CellAddress cell);

    public abstract void refreshTable(int sheet);

    public abstract void renameSheet(int index, string name);

    public abstract void setBarFieldStringAndRefresh(int sheet, string txt, bool bRefreshUI);

    public abstract void setPropsForLoadedFile(string path, string displayName, int fileFormat, bool isNewFile, int size);

    public abstract void setLoadedFormat(int fileFormat);

    public abstract int setPropsForSaveFile(string path, int fileFormat);

    public abstract bool setSelection(int sheet, TableSelection sel, bool refreshInlineEdit);

    public abstract void showHeaders(bool show);

    public abstract void toggleCloseSheetVisibility(bool visible);

    public abstract void updateBarFieldString(int sheet);

    public abstract void updateDrawingsPositions(int sheet);

    public abstract void updateTablePropsAndRefresh(int sheet, bool recalcSheetSize);

    public abstract void makeSelectionVisible(int sheet, TableSelection selection);

    public abstract void makeShapesVisible(int sheet);

    public abstract void refreshButtons();

    public abstract int showMessage(int messageIndex);

    public abstract BitmapSource getResourceImage(string key);

    public abstract PasswordProviderBase getPasswordProvider();

    public abstract void addedDataValidation();

    public abstract void cellsReplaced(int sheet, int NumberOfReplacemnts);

    public abstract void askQuestion(string message, string title, EQuestionButtons buttons, NBIntAsyncResult res);

    public abstract void showValidationError(int errorType, string title, string message, string failed_text, NBBoolAsyncResult res);

    public abstract void structuredTableChanged(int sheet, int table_index);

    public abstract void activeSheetTabColorChanged();

    public abstract bool isLoadedHtmlTableWithExcelExt();

    public abstract void setLoadedHtmlTableWithExcelExt(bool val);

    public abstract void activeSheetProtectionChanged();

    public abstract void analyticsLogDocLoadedProps(LoadedDocumentData data);

    public abstract void analyticsLogInsertPivotTable();

    public abstract void executeOnMainThread(MainThreadTask task);

    public abstract void setAutoSumFormula(string formula);
  }
}
