/*
 * Exposes width, height, rotation, aspect-ratio lock and picture reset for the current shape
 * selection. Each nullable getter returns null when the selected shapes disagree and otherwise
 * reads the first selected shape. Width and height are converted with ToInches, while rotation
 * stays in degrees. Setters go through the base class's SetIfDifferent or SetShapeProperty.
 */
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls;

internal class ShapeSizeViewModel : ShapeSheetPropertiesViewModel<IShapeSheetEdit>
{
	private DocumentLibrary.ShapesSheetEditor SheetEditor => Implementer?.SheetEditor;

	public ShapeSizeViewModel(IShapeSheetEdit implementer) : base(implementer)
	{
	}

	public bool CanResize
	{
		get
		{
			// Follows the same chart-element rule as moving: when the first shape is a chart with
			// an element selected, element resizability decides; otherwise shape 0 decides.
			return SheetEditor is not { } edit
				? false
				: edit.isSelectedShapeChart(0) && edit.getChartEditor().hasElementSelection()
					? edit.isSelectedChartElementResizable()
					: edit.isSelectedShapeResizable(0);
		}
	}

	private DocumentLibrary.SameSizePositionRotation HasSameSameSizePositionRotation
			=> SheetEditor?.selectionHasSameSameSizePositionRotation();

	public double FirstSelectedWidth
		=> ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(false).first.width);

	public double FirstSelectedHeight
		=> ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(false).first.height);

	public double FirstSelectedRotation => SheetEditor?.getSelectedShapesRotationDegrees() ?? 0;

	public double? Width
	{
		get => HasSameSameSizePositionRotation.width ? FirstSelectedWidth : null;
		// Null becomes 1. When the lock is on or mixed (not false), Height is also named, because
		// with a locked ratio a width change alters height; otherwise an empty string is passed.
		set => SetIfDifferent(SheetEditor.setSelectedShapesWidth,
			value ?? 1,
			LockAspectRatio != false ? nameof(Height) : string.Empty,
			nameof(Width));
	}

	public double? Height
	{
		get => HasSameSameSizePositionRotation.height ? FirstSelectedHeight : null;
		set => SetIfDifferent(SheetEditor.setSelectedShapesHeight,
			value ?? 1,
			LockAspectRatio != false ? nameof(Width) : string.Empty,
			nameof(Height));
	}

	public bool CanRotate => SheetEditor?.isSelectedShapeRotatable(0) ?? false;

	public double? Rotation
	{
		get => HasSameSameSizePositionRotation.rotation ? FirstSelectedRotation : null;
		// Null becomes 0 degrees, narrowed to float for the editor.
		set => SetShapeProperty(() =>
			SheetEditor?.setSelectedShapesRotationDegrees((float)(value ?? 0)), false);
	}

	public bool? LockAspectRatio
	{
		// Null means the selected shapes differ in lock state; setting null locks them.
		get => SheetEditor.selectionHasSameAspectRatioLock() ? SheetEditor?.isSelectedShapeAspectRatioLocked() : null;
		set => SetShapeProperty(() =>
			SheetEditor?.setSelectedShapesAspectRatioLocked(value ?? true), true);
	}

	public bool IsResetPictureSizeVisible => SheetEditor?.areAllSelectedShapesPictures() ?? false;

	public bool CanResetPictureSize => SheetEditor?.canResetSelectedPicturesOriginalSize() ?? false;

	/// <summary>
	/// A new command object is built on each read and is enabled only while CanResetPictureSize
	/// holds.
	/// </summary>
	public System.Windows.Input.ICommand ResetPictureSizeCmd => new MiraLor.DelegateCommand(
		arg =>
		{
			SetShapeProperty(() => SheetEditor?.resetSelectedPicturesOriginalSize(), true);
			// The reset changes size and rotation behind the bound properties, so bindings are
			// refreshed explicitly.
			NotifyPropertyChanged("Width");
			NotifyPropertyChanged("Height");
			NotifyPropertyChanged("Rotation");
		},
		arg => CanResetPictureSize);

	public string OriginalPictureSize
	{
		get
		{
			var size = SheetEditor?.getSelectedPictureOriginalSize();
			// No original size, for example when no picture is selected, gives an empty string.
			if (size == null)
				return string.Empty;

			// If ToInchesRound yields 2.5 and 1, the text is the width label, 2.5", the height
			// label, then 1".
			return $"{OfficeStrings.ShapeEdit_Width} {ToInchesRound(size.width)}\" {OfficeStrings.ShapeEdit_Height} {ToInchesRound(size.height)}\"";
		}
	}
}
