using System.Windows.Media;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The Font page of the Format Cells dialogs and the font dialog: it edits the format's own font (made when it has
    /// none; the fields that the selection mixes stay unset until the page sets them); Result is that font, and IsModified
    /// tells whether the page changed it. A conditional format's font page (conditional) takes no font name or size, as a
    /// rule cannot set them.
    /// </summary>
    public class FontControlViewModel : BindableFontFormatBase
    {
        public FontControlViewModel(Format format, bool conditional = false)
        {
            CanSetNameAndSize = !conditional;
            Set(format.Font ??= new Font());
        }

        /// <summary>False when the page edits a conditional format's font (no name or size).</summary>
        public bool CanSetNameAndSize { get; }

        public bool IsModified { get; private set; }

        public Font Result => data;

        /// <summary>The text colour as the colour picker shows and sets it (the engine's default where none is set).</summary>
        public Color TextColor
        {
            get => ColorOrDefault;
            set
            {
                if (data.Color != value)
                {
                    data.Color = value;
                    OnInternalDataChanged();
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        protected override void OnInternalDataChanged()
        {
            IsModified = true;
            OnPropertyChanged(nameof(TextColor));
        }
    }
}
