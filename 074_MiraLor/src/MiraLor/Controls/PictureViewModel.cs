/*
 * Exposes a picture shape's crop settings to bindings: opacity, the picture frame's size and
 * offset, and the crop anchor's size and position. Getters read point values from the
 * implementer's sheet editor and convert them to inches, giving 0 when no editor is present.
 * Setters go through the base class helpers, which skip restricted edits and leave committing to a
 * later CommitChange. The three commands forward save and change-picture requests to the editor or
 * the implementer.
 */
using DocumentLibrary;
using MiraLor.Utils;

namespace MiraLor.Controls
{
    internal class PictureViewModel : ShapeSheetPropertiesViewModel<IPictureEdit>
    {
        /// <summary>
        /// Null whenever Implementer is null, which is why the getters below can fall back to 0
        /// through ToInches.
        /// </summary>
        private ShapesSheetEditor SheetEditor => Implementer?.SheetEditor;

        public PictureViewModel(IPictureEdit implementer) : base(implementer)
        {
        }

        /// <summary>
        /// False when there is no implementer or no editor, rather than throwing.
        /// </summary>
        public bool CanChangePictureOpacity => Implementer?.SheetEditor?.canSetCropPictureOpacity() ?? false;

        public uint PictureOpacity
        {
            get => SheetEditor?.getCropPictureOpacity() ?? 0;
            // Passes commit false, so the opacity change is applied through ChangeShape and is not
            // committed here.
            set => SetShapeProperty(() =>
            {
                Implementer?.SheetEditor?.setCropPictureOpacity(value);
            }, false);
        }

        public double PictureHeight
        {
            get => ToInches(SheetEditor?.getCropPictureFrameSizeAndOffsetToAnchor().first.height);
            // SetIfDifferent compares the new value against this property's current inch value and
            // converts it to points before calling the editor.
            set => SetIfDifferent(SheetEditor.setCropPictureHeight, value);
        }

        public double PictureWidth
        {
            get => ToInches(SheetEditor?.getCropPictureFrameSizeAndOffsetToAnchor().first.width);
            set => SetIfDifferent(SheetEditor.setCropPictureWidth, value);
        }

        public double PictureOffsetX
        {
            get => ToInches(SheetEditor?.getCropPictureFrameSizeAndOffsetToAnchor().second.x);
            set => SetIfDifferent(SheetEditor.setCropPictureOffsetX, value);
        }

        public double PictureOffsetY
        {
            get => ToInches(SheetEditor?.getCropPictureFrameSizeAndOffsetToAnchor().second.y);
            set => SetIfDifferent(SheetEditor.setCropPictureOffsetY, value);
        }

        public double CropHeight
        {
            get => ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(false).first.height);
            // Also raises a change for PictureOffsetY, so its binding re-reads the offset after
            // the anchor height moves.
            set => SetIfDifferent(SheetEditor.setCropShapeAnchorHeight, value, nameof(PictureOffsetY));
        }

        public double CropWidth
        {
            get => ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(false).first.width);
            set => SetIfDifferent(SheetEditor.setCropShapeAnchorWidth, value, nameof(PictureOffsetX));
        }

        public double CropLeft
        {
            get => ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(false).second.x);
            // Left and width notify PictureOffsetX, while top and height notify PictureOffsetY.
            set => SetIfDifferent(SheetEditor.setCropShapeAnchorLeft, value, nameof(PictureOffsetX));
        }

        public double CropTop
        {
            get => ToInches(SheetEditor?.getSelectedShapeSizeAndPosition(false).second.y);
            set => SetIfDifferent(SheetEditor.setCropShapeAnchorTop, value, nameof(PictureOffsetY));
        }

        public bool CanCropLeft => SheetEditor?.canSetCropShapeAnchorLeft() ?? false;
        public bool CanCropTop => SheetEditor?.canSetCropShapeAnchorTop() ?? false;

        /// <summary>
        /// A new command is built on each read; it can always execute and does nothing when no
        /// editor is available.
        /// </summary>
        public System.Windows.Input.ICommand ShapeSaveAsPictureCmd => new DelegateCommand((arg) =>
        {
            var editor = Implementer?.SheetEditor;
            if (editor == null)
                return;

            editor.SaveAsPicture();
        }, (arg) => true);

        public System.Windows.Input.ICommand ShapeSaveOriginalPictureCmd => new DelegateCommand((arg) =>
        {
            var editor = Implementer?.SheetEditor;
            if (editor == null)
                return;

            editor.SaveOriginalPicture();
        }, (arg) => true);

        /// <summary>
        /// Unlike the save commands, this goes to the implementer itself rather than its sheet
        /// editor.
        /// </summary>
        public System.Windows.Input.ICommand ChangePictureCmd => new DelegateCommand(_ =>
            {
                Implementer?.ChangePicture();
            }, _ => true);
    }
}
