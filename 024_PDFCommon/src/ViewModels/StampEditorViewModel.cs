/*
 * Drives the stamp annotation editor for custom stamps (check and X marks or stored quick
 * signatures), named rubber stamps and existing annotations that are re-read from their saved
 * piece info. The constructor picks the kind, sets the editor type and which properties may
 * change, and hands an initial drawing to the StampEditor. Afterwards, color, opacity and border
 * width changes go through OnPropertyChanged to UpdateDrawing, which recolors the cached Drawing
 * in place and pushes it back with the stamp id in piece info; clearing the cache forces a reload.
 * A static per-id size table keeps sizes at 100% zoom across instances.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using PDF;
using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    /// Custom View Model for Stamp Editor.
    public class StampEditorViewModel : MarkupEditorViewModel
    {
        /// <summary>
        /// Ids of the two built-in marks; RubberStampFactory draws them instead of DrawingsStorage,
        /// and they switch the editor type to FillAndSignMark.
        /// </summary>
        public static readonly string CheckMarkId = "CheckMark";
        public static readonly string XMarkId     = "XMark";

        /// <summary>
        /// Shared by all instances and keyed by stamp id; sizes are stored at 100% zoom, see
        /// SetStampDefaultSize.
        /// </summary>
        protected static Dictionary<string, Size> mStampsSizes = new Dictionary<string, Size>();

        /// <summary>
        /// True only when a new annotation is created from a custom stamp.
        /// </summary>
        private bool isCustomStamp;
        
        /// Stamp drawing.
        /// It can be a StampDrawing, imported from external source, in which case it is directly set to the StampEditor.
        /// Or it can be a drawing obtained from the drawings storage, in which case it must be loaded as needed and depends on other editor properties.
        /// Du to that we keep a cache of current drawing and update it as needed.
        protected System.Windows.Media.Drawing Drawing { get; set; }

        /// <summary>
        /// Editor viewed as a StampEditor; the as-cast yields null for any other editor type.
        /// </summary>
        private StampEditor StampEditor
        {
            get { return Editor as StampEditor; }
        }

        /// The current stamp ID
        public string StampId { get; private set; }

        /// Tells if the current stamp type (Id) supports border width change.
        public bool CanChangeBorderWidth { get; private set; }

        /// Tells if the current stamp type (Id) supports opacity change.
        public bool CanChangeOpacity { get; private set; }

        /// Tells if the current stamp type (Id) supports color change.
        public bool CanChangeColor { get; private set; }

        /// Tells if the stamp is a constant stamp. Constant stamps have all properties read-only (Stamp ID not taken into account)
        public bool IsConstantStamp { get; }

        /// <summary>
        /// Set only in the constructor, for stamps whose id is CheckMarkId or XMarkId.
        /// </summary>
        public bool IsCheckOrXStamp { get; }

        /// <summary>
        /// Set only in the constructor for id-bearing stamps that are not check or X marks; it
        /// makes a cleared color fall back to a fixed default instead of reloading the drawing.
        /// </summary>
        public bool IsQuickSignatureStamp { get; }

        public StampEditorViewModel(StampEditor editor, DrawingsStorageItem customStamp, string stampName, double zoom)
            : base(AnnotationEditorType.Stamp, editor)
        {
            // New annotations take their look from the arguments; existing ones are restored from
            // the piece info saved under "QuarefenOfficeSuite".
            if (editor.IsNewAnnotation)
            {
                if (customStamp != null)
                {
                    isCustomStamp = true;
                    // EditorType is set before ResetProperties so that defaults such as border
                    // width are read for the right editor type.
                    if (customStamp.Id == CheckMarkId || customStamp.Id == XMarkId)
                        EditorType = AnnotationEditorType.FillAndSignMark;
                    else
                        EditorType = AnnotationEditorType.QuickSign;
                }
                ResetProperties();

                if (isCustomStamp)
                {
                    StampId = customStamp.Id;
                    IsCheckOrXStamp = (StampId == CheckMarkId || StampId == XMarkId);
                    IsQuickSignatureStamp = !IsCheckOrXStamp;
                    // Loads with images; if storage has nothing for the id, the drawing carried by
                    // customStamp is used and the three Can flags stay false.
                    Drawing = LoadDrawing(true);
                    if (Drawing != null)
                    {
                        // Border width needs a stroked geometry somewhere in the tree; opacity and
                        // color need any geometry, so a drawing made only of images allows none of
                        // them.
                        CanChangeBorderWidth = ContainsStrokedGeometryDrawing(Drawing);
                        CanChangeOpacity     = ContainsGeometryDrawing(Drawing);
                        CanChangeColor       = ContainsGeometryDrawing(Drawing);

                        UpdateDrawing(Drawing);
                    }
                    else
                    {
                        Drawing = customStamp.Drawing;
                    }

                    // The stamp id is saved in piece info so the annotation can later be
                    // recognized in the existing-annotation branch; the dictionary is disposed
                    // once SetDrawing returns.
                    using (var pieceInfo = new Dictionary())
                    {
                        pieceInfo.SetNameValue("StampId", StampId);
                        Size drawingSize;
                        // A size recorded by SetStampDefaultSize takes precedence over the
                        // drawing's own bounds.
                        if (!mStampsSizes.TryGetValue(StampId, out drawingSize))
                        {
                            drawingSize = (Size)Drawing.Bounds.Size;
                        }

                        // Zoom is a percentage: a cached 100x50 size at zoom 150 becomes 150x75.
                        drawingSize.Width *= zoom / 100.0;
                        drawingSize.Height *= zoom / 100.0;

                        editor.SetDrawing(Drawing, "QuarefenOfficeSuite", pieceInfo, drawingSize.Width, drawingSize.Height);
                    }
                }
                else if (stampName != null)
                {
                    // Named rubber stamps are constant: only color may change, and the zoom factor
                    // is passed straight to the editor.
                    IsConstantStamp = true;
                    editor.SetDrawing(RubberStampFactory.Create(stampName), zoom / 100.0);
                    CanChangeColor = true;
                }
            }
            else
            {
                using (Dictionary pieceInfo = editor.LoadPieceInfo("QuarefenOfficeSuite"))
                {
                    if (pieceInfo != null)
                    {
                        StampId = pieceInfo.GetNameValue("StampId");
                        if (StampId == CheckMarkId || StampId == XMarkId)
                        {
                            EditorType = AnnotationEditorType.FillAndSignMark;
                            IsCheckOrXStamp = true;
                        }
                        else
                        {
                            EditorType = AnnotationEditorType.QuickSign;
                            IsQuickSignatureStamp = true;
                        }

                        // Loaded without images only to decide which properties may change; it is
                        // not kept, so Drawing stays null and the first UpdateDrawing reloads it
                        // with images.
                        System.Windows.Media.Drawing drawing = LoadDrawing(false);

                        CanChangeOpacity     = drawing != null && ContainsGeometryDrawing(drawing);
                        CanChangeBorderWidth = drawing != null && ContainsStrokedGeometryDrawing(drawing);
                        CanChangeColor       = drawing != null && ContainsGeometryDrawing(drawing);
                    }
                    else
                    {
                        // An annotation without this piece info is treated as a constant stamp,
                        // with color as the only changeable property.
                        IsConstantStamp = true;
                        CanChangeColor  = true;
                    }
                }
            }
        }

        /// <summary>
        /// Transparent is the argument given to GetDefaultColor, and the border width default is
        /// looked up by EditorType, so EditorType must be set before this runs.
        /// </summary>
        public override void ResetProperties()
        {
            base.ResetProperties();

            Color       = GetDefaultColor(Colors.Transparent);
            BorderWidth = GetDefultPropery(EditorType, BorderWidthPropertyName, 0.0);
        }

        protected override void OnPropertyChanged(string name)
        {
            if (name == ColorPropertyName)
            {
                // Clearing the color gives a quick signature a fixed default color; other stamps
                // drop the cache so that UpdateDrawing reloads the drawing with its stored colors.
                if (!Editor.Color.HasValue)
                {
                    if (IsQuickSignatureStamp)
                        Editor.Color = ColorConverter.ConvertFromString("#FF0000B0") as Color?;
                    else
                        Drawing = null; //reset the drawing cache
                }

                UpdateDrawing(); 
            }

            if (name == OpacityPropertyName)
            {
                UpdateDrawing();
            }

            if (name == BorderWidthPropertyName)
            {
                if (CanChangeBorderWidth)
                {
                    // A width of zero or less reloads the drawing so strokes regain their stored
                    // thickness, because UpdateDrawing applies only positive widths.
                    if (Editor.BorderWidth <= 0)
                        Drawing = null; //reset the drawing cache
                    UpdateDrawing();
                }
            }

            // The base is notified only after the drawing has been updated.
            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Recolors the drawing tree in place, recursing into groups. With an editor color, pen and
        /// fill brushes take that color with StampEditor.AnnotationOpacity as alpha; without one,
        /// solid brushes keep their RGB and take only the new alpha, and other brush kinds are left
        /// alone. Example: color RGB (10,20,30) with opacity 128 gives ARGB (128,10,20,30).
        /// </summary>
        private void UpdateDrawing(System.Windows.Media.Drawing drawing)
        {
            if (drawing is DrawingGroup)
            {
                foreach (System.Windows.Media.Drawing item in ((DrawingGroup)drawing).Children)
                    UpdateDrawing(item);
                return;
            }

            var color = Editor.Color;
            if (color.HasValue)
                color = System.Windows.Media.Color.FromArgb(StampEditor.AnnotationOpacity, color.Value.R, color.Value.G, color.Value.B);

            if (drawing is GeometryDrawing)
            {
                var geom = drawing as GeometryDrawing;
                if (geom.Pen != null)
                {
                    if (color.HasValue)
                        geom.Pen.Brush = new SolidColorBrush(color.Value);
                    else
                    {
                        var solidBrush = geom.Pen.Brush as SolidColorBrush;
                        if (solidBrush != null)
                            geom.Pen.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(StampEditor.AnnotationOpacity, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B));
                    }

                    // Thickness changes only when the stamp allows it and the width is positive,
                    // so a zero width keeps the pen's current thickness.
                    if (CanChangeBorderWidth && Editor.BorderWidth > 0)
                        geom.Pen.Thickness = Editor.BorderWidth;
                }

                if (geom.Brush != null)
                {
                    if (color.HasValue)
                        geom.Brush = new SolidColorBrush(color.Value);
                    else
                    {
                        var solidBrush = geom.Brush as SolidColorBrush;
                        if (solidBrush != null)
                            geom.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(StampEditor.AnnotationOpacity, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B));
                    }
                }
            }
        }

        /// Called to update the drawing on Color, Opacity or BorderWidth property change.
        /// If the drawing cache was reset, the drawing is reloaded before the current properties are applied.
        private void UpdateDrawing()
        {
            if (Drawing == null)
            {
                if (StampId != null)
                {
                    if (StampId == XMarkId)
                        Drawing = RubberStampFactory.CreateXMark();
                    else if (StampId == CheckMarkId)
                        Drawing = RubberStampFactory.CreateCheckMark();
                    else
                        Drawing = DrawingsStorage.LoadDrawing(StampId, true); //false flag disables image loading
                }

                if (Drawing == null)
                {
                    // A stamp that can no longer be loaded loses its id, so every later update
                    // returns here without reloading.
                    StampId = null;
                    return;
                }
            }

            // Image-only stamps have no brushes to recolor and are not pushed again; groups that
            // mix images with geometry go through the recursion, which ignores ImageDrawing
            // leaves.
            if (Drawing is ImageDrawing)
                return;

            UpdateDrawing(Drawing);
            // StampId goes into piece info on every push so a reopened annotation can still
            // identify its stamp.
            using (var pieceInfo = new Dictionary())
            {
                pieceInfo.SetNameValue("StampId", StampId);
                StampEditor.SetDrawing(Drawing, "QuarefenOfficeSuite", pieceInfo);
            }
        }

        /// <summary>
        /// True if any leaf in the tree is a GeometryDrawing with a pen; an empty group yields
        /// false.
        /// </summary>
        private static bool ContainsStrokedGeometryDrawing(System.Windows.Media.Drawing drawing)
        {
            if (drawing is DrawingGroup)
            {
                foreach (System.Windows.Media.Drawing item in ((DrawingGroup)drawing).Children)
                {
                    if (ContainsStrokedGeometryDrawing(item))
                        return true;
                }
                return false;
            }

            return drawing is GeometryDrawing && ((GeometryDrawing)drawing).Pen != null;
        }

        /// <summary>
        /// Same search as above, but any GeometryDrawing counts, with or without a pen.
        /// </summary>
        private static bool ContainsGeometryDrawing(System.Windows.Media.Drawing drawing)
        {
            if (drawing is DrawingGroup)
            {
                foreach (System.Windows.Media.Drawing item in ((DrawingGroup)drawing).Children)
                {
                    if (ContainsGeometryDrawing(item))
                        return true;
                }
                return false;
            }

            return drawing is GeometryDrawing;
        }

        /// <summary>
        /// Check and X marks are always built fresh by RubberStampFactory, so loadImages affects
        /// only stored stamps.
        /// </summary>
        private System.Windows.Media.Drawing LoadDrawing(bool loadImages)
        {
            if (StampId == CheckMarkId)
                return RubberStampFactory.CreateCheckMark();
            if (StampId == XMarkId)
                return RubberStampFactory.CreateXMark();
            return DrawingsStorage.LoadDrawing(StampId, loadImages);
        }

        /// <summary>
        /// Converts a size measured at the given zoom percentage to 100%: 300x150 at zoom 200 is
        /// stored as 150x75, replacing any earlier entry for that id.
        /// </summary>
        internal static void SetStampDefaultSize(string stampId, Size size, double zoom)
        {
            size.Width /= zoom / 100.0;
            size.Height /= zoom / 100.0;
            mStampsSizes[stampId] = size;
        }

        /// <summary>
        /// Returns false and a default Size when no size has been recorded for the id.
        /// </summary>
        internal static bool GetStampDefaultSize(string stampId, out Size size)
        {
            return mStampsSizes.TryGetValue(stampId, out size);
        }
    }
}
