/*
 * Builds a UI Automation tree for ExcelView from regions reported by the native view: the table
 * box, row and column headers and cells, numbered AutoFilter and Shape rectangles, and the grid
 * selection's bounding box. An off-screen text peer reporting the active cell's display value is
 * added to these. The child list is built on the first GetChildrenCore call and cached in
 * _children. Whenever a subscribed global event fires, Rebuild clears the cache and raises
 * StructureChanged, so clients query again and the list is rebuilt from current state. The owner
 * is expected to pair AttachToEvents with DetachFromEvents.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Views.AutomationPeers
{	
	internal class ExcelViewAutomationPeer : FrameworkElementAutomationPeer
	{
		ExcelView _owner;
		/// <summary>
		/// Cache of region peers; it is empty until the first query and after each Rebuild.
		/// </summary>
		List<AutomationPeer> _children = new ();
		
		public ExcelViewAutomationPeer(ExcelView owner) : base(owner)
		{
			_owner = owner;
		}

		protected override string GetClassNameCore()
		{
			return "ExcelView";
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
		}

		protected override List<AutomationPeer> GetChildrenCore()
		{
			// The base peers come first and the cached region peers are appended after them; a
			// null base list is replaced with an empty one.
			List<AutomationPeer> children = base.GetChildrenCore();
			children ??= [];

			// Only an empty cache triggers reading the native view again, so rectangles stay as
			// captured until the next Rebuild.
			if (_children.Count == 0) {
				foreach (ExcelLibInterop.AccessibilityInfoNet item in ExcelLibInterop.ExcelLib.baseView.GetAccessibilityElements()) {
					// Element types not matched below keep this empty name as both class name and
					// automation id.
					string name = string.Empty;
					switch (item.Type) {
						case ExcelLibInterop.AcessibilityType.TableBox:
							name = "TableBox";
							break;
						case ExcelLibInterop.AcessibilityType.RowHeader:
							name = item.RowName;
							break;
						case ExcelLibInterop.AcessibilityType.ColumnHeader:
							name = item.ColumnName;
							break;
						case ExcelLibInterop.AcessibilityType.Cell:
							name = item.CellName;
							break;
						default:
							break;
					}

					// The same string is used as both class name and automation id for each
					// element.
					_children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Custom, name, name, _owner, item.Rect));
				}

				if (ExcelLibInterop.ExcelLib.baseView.AutoFilterRects != null) {
					// Numbering starts at 1 for each list, giving ids AutoFilter1, AutoFilter2 and
					// so on; shapes are counted separately from filters.
					int i = 1;
					foreach (Rect item in ExcelLibInterop.ExcelLib.baseView.AutoFilterRects) {
						_children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Custom, "AutoFilter", "AutoFilter" + i, _owner, item));
						++i;
					}
				}

				if (ExcelLibInterop.ExcelLib.baseView.ShapesRects != null) {
					int i = 1;
					foreach (Rect item in ExcelLibInterop.ExcelLib.baseView.ShapesRects) {
						_children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Custom, "Shape", "Shape" + i, _owner, item));
						++i;
					}
				}

				// The selection box is a snapshot taken now, and it changes only through a rebuild
				// after SelectionDidChange.
				_children.Add(new ExcelViewROIAutomationPeer(AutomationControlType.Custom, "GridSelection", "GridSelection", _owner, ViewModelsFactory.SelectionViewModel.BoundingBox));
				_children.Add(new ActiveCellDisplayValueAutomationPeer(_owner));
			}

			children.AddRange(_children);
			return children;
		}

		public void AttachToEvents()
		{
			GlobalControlEvents.FiltersChanged += GlobalControlEvents_FiltersChanged;
			GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
			GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionChanged;
			GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
			GlobalControlEvents.CommandDidExecute += GlobalControlEvents_CommandDidExecute;
			GlobalControlEvents.FinishedCellEditing += GlobalControlEvents_FinishedCellEditing;
		}

		public void DetachFromEvents()
		{
			GlobalControlEvents.FiltersChanged -= GlobalControlEvents_FiltersChanged;
			GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
			GlobalControlEvents.SelectionDidChange -= GlobalControlEvents_SelectionChanged;
			GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
			GlobalControlEvents.CommandDidExecute -= GlobalControlEvents_CommandDidExecute;
			GlobalControlEvents.FinishedCellEditing -= GlobalControlEvents_FinishedCellEditing;
		}

		void Rebuild()
		{
			// Clearing only empties the cache; the next GetChildrenCore call fills it again.
			_children.Clear();
			RaiseAutomationEvent(AutomationEvents.StructureChanged);
		}

		void GlobalControlEvents_ActiveSheetChanged(object sender, System.EventArgs e)
		{
			Rebuild();
		}

		private void GlobalControlEvents_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Rebuild();
		}

		private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
		{
			Rebuild();
		}

		void GlobalControlEvents_FiltersChanged(object sender)
		{
			Rebuild();
		}

		private void GlobalControlEvents_CommandDidExecute(object sender, IntEventArgs args)
		{
			Rebuild();
		}

		private void GlobalControlEvents_FinishedCellEditing(object sender, BooleanEventArgs args)
		{
			Rebuild();
		}
	}

	/// <summary>
	/// Exposes the display value of the active cell
	/// </summary>
	internal class ActiveCellDisplayValueAutomationPeer : FrameworkElementAutomationPeer
	{
		public ActiveCellDisplayValueAutomationPeer(ExcelView owner) : base(owner)
		{
		}

		protected override string GetClassNameCore()
		{
			return "Text";
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Text;
		}

		protected override string GetAutomationIdCore()
		{
			return "ActiveCellDisplayValue";
		}

		protected override Rect GetBoundingRectangleCore()
		{
			// With no bounding box and IsOffscreenCore returning true, this peer carries only its
			// name value.
			return Rect.Empty;
		}

		protected override string GetNameCore()
		{
			// The name is worked out fresh on every query; a null active range or active cell
			// gives an empty string.
			ExcelLibInterop.CellAddress activeCell = ExcelLibInterop.ExcelLib.ActiveRange?.ActiveCell;
			if (activeCell is not null)
				return ExcelLibInterop.ExcelLib.GetCellTextDisplayValue(activeCell);

			return string.Empty;
		}

		protected override bool IsControlElementCore()
		{
			return true;
		}

		protected override bool IsContentElementCore()
		{
			return true;
		}

		protected override bool IsOffscreenCore()
		{
			return true;
		}

	}

	/// <summary>
	/// Represents a region of interest automation peer
	/// </summary>
	internal class ExcelViewROIAutomationPeer : FrameworkElementAutomationPeer
	{
		ExcelView _owner;
		string _class_name;
		AutomationControlType _type;
		string _automation_id;
		Rect _logical_rect;

		public Rect BoundingRect
		{
			get { return _logical_rect; }
		}

		public void setRect(Rect rect)
		{
			// StructureChanged is raised only when the rectangle actually differs.
			if (_logical_rect != rect) {
				_logical_rect = rect;
				RaiseAutomationEvent(AutomationEvents.StructureChanged);
			}
		}

		public ExcelViewROIAutomationPeer(AutomationControlType type, string class_name, string automation_id, ExcelView owner, Rect logical_rect) : base(owner)
		{
			_owner = owner;
			_class_name = class_name;
			_type = type;
			_automation_id = automation_id;
			_logical_rect = logical_rect;
		}

		protected override string GetClassNameCore()
		{
			return _class_name;
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return _type;
		}

		protected override Rect GetBoundingRectangleCore()
		{
			// The logical rectangle is mapped with LogicalRectToScreen, then its two corners are
			// converted with PointToScreen from the owner's coordinate space to screen
			// coordinates.
			Rect visual_rect = _owner.LogicalRectToScreen(BoundingRect);
			return new Rect(_owner.PointToScreen(visual_rect.TopLeft), _owner.PointToScreen(visual_rect.BottomRight));
		}

		protected override string GetAutomationIdCore()
		{
			return _automation_id;
		}
	}
}
