/*
 * Shape selection variant for cropping: its frame and resize handles act on the view model's crop
 * rectangle rather than on the shape itself, and rotation is turned off.
 */
using DocumentLibrary;
using MiraLor;
using MiraLor.AppMode;
using System.Windows;

namespace TextEditing
{
    public class CropShapeSelection : ShapeSelection
    {
        public CropShapeSelection(ShapeEditor slide,
            ShapeIdType shapeId, IApplicationMode applicationMode) : base(slide, shapeId, applicationMode) { }

        #region Implementation of ShapeSelection

        protected override (RectF Frame, Matrix3 Transform) GetSelectionFrame() { return ViewModel.GetCropFrame(); }

        protected override void ResizeShape(Point anchor, Point offset) { ViewModel.ResizeCrop(anchor, offset); }

        protected override bool IsRotatable { get { return false; } }

        protected override string[] ResizerAutomationIds { get { return AUTOMATION_IDS; } }

        /// <summary>
        /// Eight ids, one for each resize handle, running clockwise from the top-left corner.
        /// </summary>
        private static readonly string[] AUTOMATION_IDS = new string[]
        {
            "CropResizerTopLeftHandle",
            "CropResizerTopHandle",
            "CropResizerTopRightHandle",
            "CropResizerRightHandle",
            "CropResizerBottomRightHandle",
            "CropResizerBottomHandle",
            "CropResizerBottomLeftHandle",
            "CropResizerLeftHandle"
        };

        #endregion Implementation of ShapeSelection
    }
}
