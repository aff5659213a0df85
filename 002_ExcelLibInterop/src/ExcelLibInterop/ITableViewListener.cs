using System;

namespace ExcelLibInterop
{
  /// <summary>
  /// The engine's callbacks from its sheet view (BaseView): the selection, the references picked while a formula is
  /// edited, the scroll offset, the filter menus and context controls it asks for, and the outline, pivot and check-box
  /// buttons pressed. Positions come as boxed Points.
  /// </summary>
  public interface ITableViewListener
  {
    void referencePicked(TableSelection sel, string sheetName);

    void referencePicked(int pos, int length, TableSelection sel, string sheetName, bool add);

    void referenceReplaced(int pos, int length, TableSelection sel, string sheetName, string newRefRange);

    void referenceChanged(int pos, int length, TableSelection sel, string sheetName, string newRefRange);

    void referencesChanged();

    void referencesHidden();

    void referencesShown();

    void refreshContentBar(string processedString);

    void selectionDidChange();

    void selectionDidChange(bool selectionResized);

    void selectionUpdated(bool redrawHeaders);

    void selectionWillChange();

    void selectionExpanded(TableSelection sel);

    void sheetSizeChanged();

    void showFilterMenu(ValueType pos, CellAddress cell);

    void showPivotFilterMenu(ValueType pos, CellAddress cell);

    void updateScrollOffset(ValueType offset);

    void showContextControls(ValueType pos, HitTestKind htk);

    void objectSelected(int objectId);

    void outlineHeaderSelected(bool isForRows, int level);

    void outlineGroupButtonPressed(bool isForRows, int itemIndex);

    void pivotExpandButtonPressed();

    void checkBoxPressed();
  }
}
