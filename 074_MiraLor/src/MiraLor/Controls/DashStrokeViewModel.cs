/*
 * Wraps the base class's dash type as an MSPreset for a gallery and lists the dash types as
 * presets.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class DashStrokeViewModel : BaseShapeStrokeViewModel
    {
        public DashStrokeViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
        }

        public MSPreset<LineDashType> SelectedMSStrokeType
        {
            get { return StrokeType.HasValue ? MSPresetImageKeyPatternFromPresetPattern(StrokeType.Value) : null; }
            // The change notification is raised even when the value is null and nothing is
            // written.
            set { if (value != null) StrokeType = value.Preset; NotifyPropertyChanged(nameof(SelectedMSStrokeType)); }
        }

        /// <summary>
        /// Every LineDashType except LD_COUNT is listed, including LD_NOT_SET, which
        /// StrokeStyleItemTemplateSelector shows with its no-outline template.
        /// </summary>
        public IEnumerable<MSPreset<LineDashType>> StrokeTypes => System.Enum.GetValues(typeof(LineDashType)).Cast<LineDashType>().
                    Where((enumValue) => enumValue != LineDashType.LD_COUNT).
                        Select(MSPresetImageKeyPatternFromPresetPattern);
    }
}
