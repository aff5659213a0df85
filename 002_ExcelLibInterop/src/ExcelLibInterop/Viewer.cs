using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace ExcelLibInterop
{
  /// <summary>
  /// The spreadsheet engine's callbacks into the program that shows its document: the engine calls these members
  /// when sheets, selection, objects, files or messages change; the program derives its viewer from this class and
  /// hands it to the engine (ExcelLib.SetViewer).
  /// </summary>
  public abstract class Viewer : IDisposable
  {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    internal Viewer(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    // The engine calls the derived viewer's members through the delegates that SwigDirectorConnect hands the native
    // object, in the director form of LogWriter, once ExcelLib.SetViewer has been handed the viewer.
    protected Viewer() : this(ExcelLibPINVOKE.new_Viewer(), true) {
      SwigDirectorConnect();
    }

    internal static HandleRef getCPtr(Viewer obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~Viewer() {
      Dispose();
    }

    public virtual void Dispose() {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            ExcelLibPINVOKE.delete_Viewer(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        GC.SuppressFinalize(this);
      }
    }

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

    private void SwigDirectorConnect() {
      swigDelegate0 = () => SelectedSheet;
      swigDelegate1 = value => SelectedSheet = value;
      swigDelegate2 = allow => allowSave(allow);
      swigDelegate3 = () => analyticsLogAddName();
      swigDelegate4 = () => analyticsLogDeleteName();
      swigDelegate5 = addFilter => analyticsLogFilterAction(addFilter);
      swigDelegate6 = chartType => analyticsLogOpenChart(chartType);
      swigDelegate7 = () => analyticsLogModifyName();
      swigDelegate8 = () => cfRulesChanged();
      swigDelegate9 = (sheet, chartIndex) => chartInserted(sheet, chartIndex);
      swigDelegate10 = (sheet, chartIndex) => chartRemoved(sheet, chartIndex);
      swigDelegate11 = index => closeSheet(index);
      swigDelegate12 = cmdType => commandDidExecute(cmdType);
      swigDelegate13 = numExecutes => documentModified(numExecutes);
      swigDelegate14 = key => getLocalizedString(key);
      swigDelegate15 = (message, title) => reportError(message, title);
      swigDelegate16 = (ref string path, ref string displayName) => getPropsForLoadedFile(ref path, ref displayName);
      swigDelegate17 = (ref string a_fpath, ref string a_fname) => getCurrentFileProps(ref a_fpath, ref a_fname);
      swigDelegate18 = (ref string path) => getPropsForSaveFile(ref path);
      swigDelegate19 = (sheet, imgIndex) => imageInserted(sheet, imgIndex);
      swigDelegate20 = (sheet, imgIndex) => imagePositionChanged(sheet, imgIndex);
      swigDelegate21 = (sheet, imgIndex) => imageRemoved(sheet, imgIndex);
      swigDelegate22 = (sheet, imgIndex, angle) => imageRotationChanged(sheet, imgIndex, angle);
      swigDelegate23 = (index, name) => insertSheet(index, name);
      swigDelegate24 = () => centerActiveCell();
      swigDelegate25 = sheet => makeSelectionVisible(sheet);
      swigDelegate26 = sheet => recalculateSelectionRect(sheet);
      swigDelegate27 = () => recreateSheetsScrollBar();
      swigDelegate28 = (sheet, chartIndex) => redrawChart(sheet, chartIndex);
      swigDelegate29 = (sheet, cellRow, cellCol) => redrawViewItem(sheet, new CellAddress(cellRow, cellCol));
      swigDelegate30 = sheet => refreshTable(sheet);
      swigDelegate31 = (index, name) => renameSheet(index, name);
      swigDelegate32 = (sheet, txt, bRefreshUI) => setBarFieldStringAndRefresh(sheet, txt, bRefreshUI);
      swigDelegate33 = (path, displayName, fileFormat, isNewFile, size) => setPropsForLoadedFile(path, displayName, fileFormat, isNewFile, size);
      swigDelegate34 = fileFormat => setLoadedFormat(fileFormat);
      swigDelegate35 = (path, fileFormat) => setPropsForSaveFile(path, fileFormat);
      swigDelegate36 = (sheet, selRow, selCol, refreshInlineEdit) => setSelection(sheet, Selection(selRow, selCol), refreshInlineEdit);
      swigDelegate37 = show => showHeaders(show);
      swigDelegate38 = visible => toggleCloseSheetVisibility(visible);
      swigDelegate39 = sheet => updateBarFieldString(sheet);
      swigDelegate40 = sheet => updateDrawingsPositions(sheet);
      swigDelegate41 = (sheet, recalcSheetSize) => updateTablePropsAndRefresh(sheet, recalcSheetSize);
      swigDelegate42 = (sheet, selectionRow, selectionCol) => makeSelectionVisible(sheet, Selection(selectionRow, selectionCol));
      swigDelegate43 = sheet => makeShapesVisible(sheet);
      swigDelegate44 = () => refreshButtons();
      swigDelegate45 = messageIndex => showMessage(messageIndex);
      swigDelegate46 = key => Handle(getResourceImage(key));
      swigDelegate47 = () => Handle(getPasswordProvider());
      swigDelegate48 = () => addedDataValidation();
      swigDelegate49 = (sheet, NumberOfReplacemnts) => cellsReplaced(sheet, NumberOfReplacemnts);
      swigDelegate50 = (message, title, buttons, res) => askQuestion(message, title, (EQuestionButtons)buttons, (res == IntPtr.Zero) ? null : new NBIntAsyncResult(res, false));
      swigDelegate51 = (errorType, title, message, failed_text, res) => showValidationError(errorType, title, message, failed_text, (res == IntPtr.Zero) ? null : new NBBoolAsyncResult(res, false));
      swigDelegate52 = (sheet, table_index) => structuredTableChanged(sheet, table_index);
      swigDelegate53 = () => activeSheetTabColorChanged();
      swigDelegate54 = () => isLoadedHtmlTableWithExcelExt();
      swigDelegate55 = val => setLoadedHtmlTableWithExcelExt(val);
      swigDelegate56 = () => activeSheetProtectionChanged();
      swigDelegate57 = data => analyticsLogDocLoadedProps((data == IntPtr.Zero) ? null : new LoadedDocumentData(data, false));
      swigDelegate58 = () => analyticsLogInsertPivotTable();
      swigDelegate59 = task => executeOnMainThread((task == IntPtr.Zero) ? null : new MainThreadTask(task, false));
      swigDelegate60 = formula => setAutoSumFormula(formula);
      ExcelLibPINVOKE.Viewer_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8, swigDelegate9, swigDelegate10, swigDelegate11, swigDelegate12, swigDelegate13, swigDelegate14, swigDelegate15, swigDelegate16, swigDelegate17, swigDelegate18, swigDelegate19, swigDelegate20, swigDelegate21, swigDelegate22, swigDelegate23, swigDelegate24, swigDelegate25, swigDelegate26, swigDelegate27, swigDelegate28, swigDelegate29, swigDelegate30, swigDelegate31, swigDelegate32, swigDelegate33, swigDelegate34, swigDelegate35, swigDelegate36, swigDelegate37, swigDelegate38, swigDelegate39, swigDelegate40, swigDelegate41, swigDelegate42, swigDelegate43, swigDelegate44, swigDelegate45, swigDelegate46, swigDelegate47, swigDelegate48, swigDelegate49, swigDelegate50, swigDelegate51, swigDelegate52, swigDelegate53, swigDelegate54, swigDelegate55, swigDelegate56, swigDelegate57, swigDelegate58, swigDelegate59, swigDelegate60);
    }

    private static TableSelection Selection(int row, int col) {
      return new TableSelection { Active = new CellAddress(row, col) };
    }

    // An image or a password provider goes to the engine's glue through a GC handle, which the glue frees when done.
    private static IntPtr Handle(object value) {
      return (value == null) ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(value));
    }

    public delegate int SwigDelegateViewer_0();
    public delegate void SwigDelegateViewer_1(int value);
    public delegate void SwigDelegateViewer_2(bool allow);
    public delegate void SwigDelegateViewer_3();
    public delegate void SwigDelegateViewer_5(bool addFilter);
    public delegate void SwigDelegateViewer_6(int chartType);
    public delegate void SwigDelegateViewer_9(int sheet, int chartIndex);
    public delegate void SwigDelegateViewer_11(int index);
    public delegate void SwigDelegateViewer_12(int cmdType);
    public delegate void SwigDelegateViewer_13(int numExecutes);
    [return: MarshalAs(UnmanagedType.LPWStr)] public delegate string SwigDelegateViewer_14([MarshalAs(UnmanagedType.LPWStr)] string key);
    public delegate void SwigDelegateViewer_15([MarshalAs(UnmanagedType.LPWStr)] string message, [MarshalAs(UnmanagedType.LPWStr)] string title);
    public delegate void SwigDelegateViewer_16([MarshalAs(UnmanagedType.LPWStr)] ref string path, [MarshalAs(UnmanagedType.LPWStr)] ref string displayName);
    public delegate void SwigDelegateViewer_17([MarshalAs(UnmanagedType.LPWStr)] ref string a_fpath, [MarshalAs(UnmanagedType.LPWStr)] ref string a_fname);
    public delegate int SwigDelegateViewer_18([MarshalAs(UnmanagedType.LPWStr)] ref string path);
    public delegate void SwigDelegateViewer_19(int sheet, int imgIndex);
    public delegate void SwigDelegateViewer_22(int sheet, int imgIndex, int angle);
    public delegate void SwigDelegateViewer_23(int index, [MarshalAs(UnmanagedType.LPWStr)] string name);
    public delegate bool SwigDelegateViewer_24();
    public delegate void SwigDelegateViewer_25(int sheet);
    public delegate void SwigDelegateViewer_29(int sheet, int cellRow, int cellCol);
    public delegate void SwigDelegateViewer_32(int sheet, [MarshalAs(UnmanagedType.LPWStr)] string txt, bool bRefreshUI);
    public delegate void SwigDelegateViewer_33([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string displayName, int fileFormat, bool isNewFile, int size);
    public delegate void SwigDelegateViewer_34(int fileFormat);
    public delegate int SwigDelegateViewer_35([MarshalAs(UnmanagedType.LPWStr)] string path, int fileFormat);
    public delegate bool SwigDelegateViewer_36(int sheet, int selRow, int selCol, bool refreshInlineEdit);
    public delegate void SwigDelegateViewer_37(bool show);
    public delegate void SwigDelegateViewer_38(bool visible);
    public delegate void SwigDelegateViewer_41(int sheet, bool recalcSheetSize);
    public delegate void SwigDelegateViewer_42(int sheet, int selectionRow, int selectionCol);
    public delegate int SwigDelegateViewer_45(int messageIndex);
    public delegate IntPtr SwigDelegateViewer_46([MarshalAs(UnmanagedType.LPWStr)] string key);
    public delegate IntPtr SwigDelegateViewer_47();
    public delegate void SwigDelegateViewer_49(int sheet, int NumberOfReplacemnts);
    public delegate void SwigDelegateViewer_50([MarshalAs(UnmanagedType.LPWStr)] string message, [MarshalAs(UnmanagedType.LPWStr)] string title, int buttons, IntPtr res);
    public delegate void SwigDelegateViewer_51(int errorType, [MarshalAs(UnmanagedType.LPWStr)] string title, [MarshalAs(UnmanagedType.LPWStr)] string message, [MarshalAs(UnmanagedType.LPWStr)] string failed_text, IntPtr res);
    public delegate void SwigDelegateViewer_52(int sheet, int table_index);
    public delegate void SwigDelegateViewer_55(bool val);
    public delegate void SwigDelegateViewer_57(IntPtr data);
    public delegate void SwigDelegateViewer_59(IntPtr task);
    public delegate void SwigDelegateViewer_60([MarshalAs(UnmanagedType.LPWStr)] string formula);

    private SwigDelegateViewer_0 swigDelegate0;
    private SwigDelegateViewer_1 swigDelegate1;
    private SwigDelegateViewer_2 swigDelegate2;
    private SwigDelegateViewer_3 swigDelegate3;
    private SwigDelegateViewer_3 swigDelegate4;
    private SwigDelegateViewer_5 swigDelegate5;
    private SwigDelegateViewer_6 swigDelegate6;
    private SwigDelegateViewer_3 swigDelegate7;
    private SwigDelegateViewer_3 swigDelegate8;
    private SwigDelegateViewer_9 swigDelegate9;
    private SwigDelegateViewer_9 swigDelegate10;
    private SwigDelegateViewer_11 swigDelegate11;
    private SwigDelegateViewer_12 swigDelegate12;
    private SwigDelegateViewer_13 swigDelegate13;
    private SwigDelegateViewer_14 swigDelegate14;
    private SwigDelegateViewer_15 swigDelegate15;
    private SwigDelegateViewer_16 swigDelegate16;
    private SwigDelegateViewer_17 swigDelegate17;
    private SwigDelegateViewer_18 swigDelegate18;
    private SwigDelegateViewer_19 swigDelegate19;
    private SwigDelegateViewer_19 swigDelegate20;
    private SwigDelegateViewer_19 swigDelegate21;
    private SwigDelegateViewer_22 swigDelegate22;
    private SwigDelegateViewer_23 swigDelegate23;
    private SwigDelegateViewer_24 swigDelegate24;
    private SwigDelegateViewer_25 swigDelegate25;
    private SwigDelegateViewer_25 swigDelegate26;
    private SwigDelegateViewer_3 swigDelegate27;
    private SwigDelegateViewer_9 swigDelegate28;
    private SwigDelegateViewer_29 swigDelegate29;
    private SwigDelegateViewer_25 swigDelegate30;
    private SwigDelegateViewer_23 swigDelegate31;
    private SwigDelegateViewer_32 swigDelegate32;
    private SwigDelegateViewer_33 swigDelegate33;
    private SwigDelegateViewer_34 swigDelegate34;
    private SwigDelegateViewer_35 swigDelegate35;
    private SwigDelegateViewer_36 swigDelegate36;
    private SwigDelegateViewer_37 swigDelegate37;
    private SwigDelegateViewer_38 swigDelegate38;
    private SwigDelegateViewer_25 swigDelegate39;
    private SwigDelegateViewer_25 swigDelegate40;
    private SwigDelegateViewer_41 swigDelegate41;
    private SwigDelegateViewer_42 swigDelegate42;
    private SwigDelegateViewer_25 swigDelegate43;
    private SwigDelegateViewer_3 swigDelegate44;
    private SwigDelegateViewer_45 swigDelegate45;
    private SwigDelegateViewer_46 swigDelegate46;
    private SwigDelegateViewer_47 swigDelegate47;
    private SwigDelegateViewer_3 swigDelegate48;
    private SwigDelegateViewer_49 swigDelegate49;
    private SwigDelegateViewer_50 swigDelegate50;
    private SwigDelegateViewer_51 swigDelegate51;
    private SwigDelegateViewer_52 swigDelegate52;
    private SwigDelegateViewer_3 swigDelegate53;
    private SwigDelegateViewer_24 swigDelegate54;
    private SwigDelegateViewer_55 swigDelegate55;
    private SwigDelegateViewer_3 swigDelegate56;
    private SwigDelegateViewer_57 swigDelegate57;
    private SwigDelegateViewer_3 swigDelegate58;
    private SwigDelegateViewer_59 swigDelegate59;
    private SwigDelegateViewer_60 swigDelegate60;
  }
}
