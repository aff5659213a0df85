using System;
using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The Alignment page of the Format Cells dialog: a copy of the format's alignment, each value null while the
    /// selection mixes it and the page leaves it; Result hands the copy to the engine, whose unset values stay unchanged.
    /// </summary>
    public class AlignmentControlViewModel : INotifyPropertyChanged
    {
        private readonly Alignment data;

        public AlignmentControlViewModel(Format format)
        {
            data = format?.Alignment == null ? new Alignment() : format.Clone().Alignment;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Array HorizontalValues => Enum.GetValues(typeof(EHorizontalAlignment));

        public Array VerticalValues => Enum.GetValues(typeof(EVerticalAlignment));

        public EHorizontalAlignment? Horizontal
        {
            get => data.Horizontal;
            set { data.Horizontal = value; Changed(nameof(Horizontal)); }
        }

        public EVerticalAlignment? Vertical
        {
            get => data.Vertical;
            set { data.Vertical = value; Changed(nameof(Vertical)); }
        }

        /// <summary>The indent, in steps of the engine's indent (0 to 250), as the page's number box shows it.</summary>
        public decimal? Indent
        {
            get => data.Indent;
            set { data.Indent = value == null ? (int?)null : Math.Max(0, Math.Min(250, (int)value)); Changed(nameof(Indent)); }
        }

        /// <summary>The text's angle in degrees, counterclockwise (-90 to 90).</summary>
        public int Rotation
        {
            get => data.Rotation ?? 0;
            set { data.Rotation = Math.Max(-90, Math.Min(90, value)); Changed(nameof(Rotation)); }
        }

        public bool? WrapText
        {
            get => data.WrapText;
            set { data.WrapText = value; Changed(nameof(WrapText)); }
        }

        public bool? ShrinkToFit
        {
            get => data.ShrinkToFit;
            set { data.ShrinkToFit = value; Changed(nameof(ShrinkToFit)); }
        }

        public bool? Merge
        {
            get => data.Merge;
            set { data.Merge = value; Changed(nameof(Merge)); }
        }

        public Alignment Result => data;

        private void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
