/*
 * Builds and maintains the editor model for stamp annotations of three kinds: check or X marks,
 * other stamps taken from drawing storage, and constant rubber stamps created by name. The
 * constructor works out the kind, either from the storage item and name it is given for a new
 * annotation or from the stored piece info of an existing one. It also decides which of color,
 * opacity and border width may be changed. Later property changes go through OnPropertyChanged
 * into UpdateDrawing, which rebuilds the drawing from StampId when it has been cleared, recolors
 * it and hands it back to the StampEditor tagged with StampId. A static table keeps one default
 * size per stamp id, stored at 100% zoom.
 */
namespace PDFCommon.ViewModels
{
    using PDF;
    using PDF.Controls.Annotations;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    public class StampEditorViewModel : MarkupEditorViewModel
    {
        public static readonly String CheckMarkId = "CheckMark";
        public static readonly String XMarkId = "XMark";
        /// <summary>
        /// Static, so it is shared by every instance. Sizes are kept at 100% zoom, because
        /// SetStampDefaultSize divides out the zoom and the constructor multiplies it back in.
        /// </summary>
        protected static Dictionary<String, Size> mStampsSizes = new Dictionary<string, Size>();

        private bool isCustomStamp;

        protected Drawing Drawing { get; set; }
        StampEditor StampEditor { get { return Editor as StampEditor; } }

        public String StampId { get; private set; }
        public Boolean CanChangeBorderWidth { get; private set; }
        public Boolean CanChangeOpacity { get; private set; }
        public Boolean CanChangeColor { get; private set; }
        public Boolean IsConstantStamp { get; }
        public Boolean IsCheckOrXStamp { get; }
        public Boolean IsQuickSignatureStamp { get; }

        public StampEditorViewModel(StampEditor editor, DrawingsStorageItem customStamp, String stampName, double zoom)
            : base(AnnotationEditorType.Stamp, editor)
        {
            // A new annotation with neither a storage item nor a stamp name only gets
            // ResetProperties, and all capability flags stay false.
            if (editor.IsNewAnnotation)
            {
                if (customStamp != null)
                {
                    isCustomStamp = true;
                    if (customStamp.Id == CheckMarkId || customStamp.Id == XMarkId)
                    {
                        EditorType = AnnotationEditorType.FillAndSignMark;
                    }
                    else
                        EditorType = AnnotationEditorType.QuickSign;
                }

                // Runs after EditorType is set, so the default border width is looked up for the
                // FillAndSignMark or QuickSign type rather than Stamp.
                ResetProperties();

                if (isCustomStamp)
                {
                    StampId = customStamp.Id;
                    IsCheckOrXStamp = StampId == CheckMarkId || StampId == XMarkId;
                    IsQuickSignatureStamp = !IsCheckOrXStamp;

                    Drawing = LoadDrawing(true);

                    if (Drawing != null)
                    {
                        // The flags come from the drawing's contents. Border width needs some
                        // geometry with a pen. Color and opacity need any geometry at all. A
                        // drawing made only of images enables none of them.
                        CanChangeBorderWidth = ContainsStrokedGeometryDrawing(Drawing);
                        CanChangeOpacity = ContainsGeometryDrawing(Drawing);
                        CanChangeColor = ContainsGeometryDrawing(Drawing);
                        UpdateDrawing(Drawing);
                    }
                    else
                    {
                        // Falls back to the storage item's own drawing when loading by id returns
                        // null, and leaves it uncolored with all flags false.
                        Drawing = customStamp.Drawing;
                    }

                    using (var info = new PDF.Dictionary())
                    {
                        info.SetNameValue("StampId", StampId);

                        Size size;
                        // Example: there is no remembered size, the bounds are 100x50 and the zoom
                        // is 150, so the stamp is placed at 150x75.
                        if (!mStampsSizes.TryGetValue(StampId, out size))
                            size = Drawing.Bounds.Size;
                        size.Width *= zoom / 100;
                        size.Height *= zoom / 100;

                        editor.SetDrawing(Drawing, "QuarefenOfficeSuite", info, size.Width, size.Height);
                    }
                }
                else if (stampName != null)
                {
                    IsConstantStamp = true;
                    editor.SetDrawing(RubberStampFactory.Create(stampName), zoom / 100);
                    CanChangeColor = true;
                    return;
                }
            }
            else
            {
                // Piece info under this key marks stamps created here, and it carries their
                // StampId. When it is absent, the annotation is treated as a constant rubber
                // stamp.
                using (var info = editor.LoadPieceInfo("QuarefenOfficeSuite"))
                {
                    if (info != null)
                    {
                        StampId = info.GetNameValue("StampId");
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

                        // This drawing is only used to set the flags. Drawing stays null, so the
                        // first color, opacity or border-width change rebuilds it from StampId in
                        // UpdateDrawing.
                        Drawing drawing = LoadDrawing(false);

                        CanChangeOpacity = drawing != null && ContainsGeometryDrawing(drawing);
                        CanChangeBorderWidth = drawing != null && ContainsStrokedGeometryDrawing(drawing);
                        CanChangeColor = drawing != null && ContainsGeometryDrawing(drawing);
                        return;
                    }
                    else
                    {
                        IsConstantStamp = true;
                        CanChangeColor = true;
                    }
                }
            }
        }

        public override void ResetProperties()
        {
            base.ResetProperties();

            Color = GetDefaultColor(Colors.Transparent);
            // Reads the per-type default, with 0 as the fallback.
            BorderWidth = GetDefultPropery<Double>(EditorType, BorderWidthPropertyName, 0);
        }

        protected override void OnPropertyChanged(string name)
        {
            if (name == ColorPropertyName)
            {
                // With no color left, quick signature stamps get a fixed color. For other stamps
                // the drawing is cleared so that UpdateDrawing reloads it in its original colors.
                // A constant stamp has no StampId, so that reload ends with StampId cleared and
                // nothing redrawn.
                if (!Editor.Color.HasValue)
                {
                    // X Mark or Check Mark stamps are Specific Markers and are doings drawing
                    // without altering their color.
                    if (IsQuickSignatureStamp)
                        Editor.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF0000B0");
                    else
                        Drawing = null;
                }
                UpdateDrawing();
            }

            if (name == OpacityPropertyName)
                UpdateDrawing();

            if (name == BorderWidthPropertyName && CanChangeBorderWidth)
            {
                // A width of zero or less clears the drawing so it is reloaded with its original
                // pen thicknesses. UpdateDrawing(Drawing) only overwrites the thickness for
                // positive widths.
                if (Editor.BorderWidth <= 0)
                    Drawing = null;
                UpdateDrawing();
            }

            base.OnPropertyChanged(name);
        }

        /// <summary>
        /// Walks DrawingGroups recursively and recolors each GeometryDrawing's pen and fill. Image
        /// children match neither branch and stay as they are.
        /// </summary>
        private void UpdateDrawing(Drawing drawing)
        {
            if (drawing is DrawingGroup)
            {
                foreach (Drawing child in ((DrawingGroup)drawing).Children)
                    UpdateDrawing(child);
                return;
            }

            // The editor color keeps its RGB, but its alpha is replaced by the annotation opacity.
            // Example: red (255,0,0) at opacity 128 becomes ARGB (128,255,0,0).
            Color? color = Editor.Color;
            if (color != null)
                color = Color.FromArgb(StampEditor.AnnotationOpacity, color.Value.R, color.Value.G, color.Value.B);

            if (drawing is GeometryDrawing)
            {
                GeometryDrawing gd = (GeometryDrawing)drawing;
                if (gd.Pen != null)
                {
                    if (color != null)
                        gd.Pen.Brush = new SolidColorBrush(color.Value);
                    else
                    {
                        // With no editor color, a solid pen brush keeps its own RGB and only takes
                        // the annotation opacity. Non-solid brushes are left untouched.
                        SolidColorBrush sb = gd.Pen.Brush as SolidColorBrush;

                        if (sb != null)
                            gd.Pen.Brush = new SolidColorBrush(Color.FromArgb(StampEditor.AnnotationOpacity, sb.Color.R, sb.Color.G, sb.Color.B));
                    }
                    if (CanChangeBorderWidth && Editor.BorderWidth > 0)
                        gd.Pen.Thickness = Editor.BorderWidth;
                }

                // The fill follows the same rules as the pen, but border width does not apply to
                // it.
                if (gd.Brush != null)
                {
                    if (color != null)
                        gd.Brush = new SolidColorBrush(color.Value);
                    else
                    {
                        SolidColorBrush sb = gd.Brush as SolidColorBrush;

                        if (sb != null)
                            gd.Brush = new SolidColorBrush(Color.FromArgb(StampEditor.AnnotationOpacity, sb.Color.R, sb.Color.G, sb.Color.B));
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies the current settings to Drawing and sends it to the editor. If Drawing was
        /// cleared, it is first rebuilt from StampId, with images included.
        /// </summary>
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
                        Drawing = DrawingsStorage.LoadDrawing(StampId, true);
                }

                // No drawing could be produced, so StampId is dropped and the editor is not
                // updated.
                if (Drawing == null)
                {
                    StampId = null;
                    return;
                }
            }

            // A single image cannot be recolored, so it is neither changed nor sent to the editor
            // again.
            if (Drawing is ImageDrawing)
                return;

            UpdateDrawing(Drawing);

            // The StampId is stored again in the piece info so that reopening the annotation takes
            // the piece-info branch of the constructor.
            using (var info = new PDF.Dictionary())
            {
                info.SetNameValue("StampId", StampId);
                StampEditor.SetDrawing(Drawing, "QuarefenOfficeSuite", info);
            }
        }

        /// <summary>
        /// Returns true as soon as any GeometryDrawing that has a pen is found anywhere in the
        /// group tree.
        /// </summary>
        private static bool ContainsStrokedGeometryDrawing(Drawing drawing)
        {
            if (drawing is DrawingGroup)
            {
                foreach (Drawing child in ((DrawingGroup)drawing).Children)
                {
                    if (ContainsStrokedGeometryDrawing(child))
                        return true;
                }
                return false;
            }

            if (drawing is GeometryDrawing && ((GeometryDrawing)drawing).Pen != null)
                return true;

            return false;
        }

        /// <summary>
        /// Returns true if any GeometryDrawing is found in the tree, whether or not it has a pen or
        /// brush.
        /// </summary>
        private static bool ContainsGeometryDrawing(Drawing drawing)
        {
            if (drawing is DrawingGroup)
            {
                foreach (Drawing child in ((DrawingGroup)drawing).Children)
                {
                    if (ContainsGeometryDrawing(child))
                        return true;
                }

                return false;
            }

            if (drawing is GeometryDrawing)
                return true;

            return false;
        }

        /// <summary>
        /// Check and X marks are always generated by the factory. Other ids are read from drawing
        /// storage, with loadImages passed through.
        /// </summary>
        private Drawing LoadDrawing(bool loadImages)
        {
            if (StampId == CheckMarkId)
                return RubberStampFactory.CreateCheckMark();
            else if (StampId == XMarkId)
                return RubberStampFactory.CreateXMark();
            else
                return DrawingsStorage.LoadDrawing(StampId, loadImages);

        }

        /// <summary>
        /// Example: 150x75 recorded at zoom 150 is stored as 100x50. An existing entry for the id
        /// is overwritten.
        /// </summary>
        internal static void SetStampDefaultSize(string stampId, Size size, double zoom)
        {
            size.Width /= zoom / 100;
            size.Height /= zoom / 100;
            mStampsSizes[stampId] = size;
        }

        /// <summary>
        /// Returns false when no size has been recorded for the id.
        /// </summary>
        internal static bool GetStampDefaultSize(string stampId, out Size size)
        {
            return mStampsSizes.TryGetValue(stampId, out size);
        }
    }
}
