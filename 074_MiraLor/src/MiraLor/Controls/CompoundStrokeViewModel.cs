/*
 * Exposes the compound line style both as a raw LineStyle and as an MSPreset for a gallery, with
 * the gallery list built from five fixed styles.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class CompoundStrokeViewModel : BaseShapeStrokeViewModel
    {
        public CompoundStrokeViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
        }

        public LineStyle CompoundType
        {
            get { return IShapeEditor?.getLineStyle() ?? LineStyle.LS_NOT_SET; }
            set
            {
                // Skips the write when the value already matches; the ?. operator makes the write
                // do nothing when there is no editor.
                if (value != CompoundType)
                {
                    SetShapeFillProperty(() => IShapeEditor?.setLineStyle(value), true);
                }
            }
        }

        public MSPreset<LineStyle> SelectedMSCompoundType
        {
            // LS_NOT_SET maps to null; otherwise the preset's image key is the enum name, for
            // example "LS_DOUBLE".
            get { return CompoundType != LineStyle.LS_NOT_SET ? MSPresetImageKeyPatternFromPresetPattern(CompoundType) : null; }
            set { if (value != null) CompoundType = value.Preset; }
        }

        private static readonly IEnumerable<LineStyle> PresetCompounds = new[] { LineStyle.LS_SINGLE,
            LineStyle.LS_DOUBLE, LineStyle.LS_THICK_THIN, LineStyle.LS_THIN_THICK, LineStyle.LS_TRIPLE };

        public IEnumerable<MSPreset<LineStyle>> CompoundTypes => PresetCompounds.Select(MSPresetImageKeyPatternFromPresetPattern);
    }
}
