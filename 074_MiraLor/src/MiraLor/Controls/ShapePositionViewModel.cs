/*
 * Exposes position values for the shapes selected in a sheet editor so a view can bind to them.
 * Getters read the first selected shape through ShapesSheetEditor and return null when the
 * selection's positions differ. Setters push values back through the base class's SetIfDifferent.
 * The two origin settings are static, so every instance of this view model shares them.
 */
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls;

internal class ShapePositionViewModel : ShapeSheetPropertiesViewModel<IShapeSheetEdit>
{
	private DocumentLibrary.ShapesSheetEditor SheetEditor => Implementer?.SheetEditor;

	public ShapePositionViewModel(IShapeSheetEdit implementer) : base(implementer)
	{
	}

	/// <summary>
	/// Reports, per axis, whether all selected shapes share a value; the nullable position getters
	/// depend on it.
	/// </summary>
	private DocumentLibrary.SameSizePositionRotation HasSameSameSizePositionRotation
		=> SheetEditor?.selectionHasSameSameSizePositionRotation();

	public bool CanMove
	{
		get
		{
			// False when there is no editor. When the first selected shape is a chart with an
			// element selected, the element's movability is checked; otherwise shape 0's
			// movability is checked.
			return SheetEditor is { } edit &&
				(edit.isSelectedShapeChart(0) && edit.getChartEditor().hasElementSelection()
					? edit.isSelectedChartElementMovable()
					: edit.isSelectedShapeMovable(0));
		}
	}

	private static PositionOrigin horizontalPositionOrigin;
	private static PositionOrigin verticalPositionOrigin;

	public double FirstSelectedHorizontalPosition
		=> ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(ToBool(HorizontalPositionOrigin)).second.x);

	public double FirstSelectedVerticalPosition
		=> ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(ToBool(VerticalPositionOrigin)).second.y);

	public double? HorizontalPosition
	{
		// Null signals a mixed selection; otherwise the first shape's x is converted with
		// ToInches.
		get => HasSameSameSizePositionRotation.horizontal ? FirstSelectedHorizontalPosition : null;
		// A null value is written as 0.
		set => SetIfDifferent(
			pos => SheetEditor?.setHorizontalShapesPosition(
				pos, ToBool(HorizontalPositionOrigin)),
			value ?? 0);
	}

	public PositionOrigin HorizontalPositionOrigin
	{
		get => horizontalPositionOrigin;
		set
		{
			if (value == HorizontalPositionOrigin) return;
			// The position is read under the old origin before the new origin is stored. It is
			// then reapplied under the new origin, so the displayed number stays the same and the
			// shapes move. For example, a value of 2 is reapplied as 2 from the Center origin. A
			// mixed selection (null) is left untouched.
			var horizontalPosition = HorizontalPosition;
			SetProperty(ref horizontalPositionOrigin, value);
			if (horizontalPosition != null) HorizontalPosition = horizontalPosition;
			CommitChange();
		}
	}

	public double? VerticalPosition
	{
		get => HasSameSameSizePositionRotation.vertical ? FirstSelectedVerticalPosition : null;
		set => SetIfDifferent(
			pos => SheetEditor?.setVerticalShapesPosition(
				pos, ToBool(VerticalPositionOrigin)),
			value ?? 0);
	}

	public PositionOrigin VerticalPositionOrigin
	{
		get => verticalPositionOrigin;
		set
		{
			if (value == VerticalPositionOrigin) return;
			var verticalPosition = VerticalPosition;
			SetProperty(ref verticalPositionOrigin, value);
			if (verticalPosition != null) VerticalPosition = verticalPosition;
			CommitChange();
		}
	}

	private static bool ToBool(PositionOrigin po)
	{
		// Only Center maps to true; every other PositionOrigin value maps to false.
		return po == PositionOrigin.Center;
	}
}
