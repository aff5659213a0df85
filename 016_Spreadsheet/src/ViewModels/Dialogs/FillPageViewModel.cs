using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using MiraLor;
using Spreadsheet.Dialogs;
using ColorItem = Spreadsheet.Dialogs.ColorItem;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The Fill page of the Format Cells dialogs: the cells' background colour (none: no fill) and, when the page offers
    /// patterns, a pattern drawn over it in its own colour. Result is the engine's pattern: a solid fill in the background
    /// colour, or the pattern with the pattern colour as its fore colour and the background as its back colour.
    /// </summary>
    public class FillPageViewModel : INotifyPropertyChanged
    {
        private static readonly Color[] PaletteColors =
        {
            Colors.White, Colors.Black, Color.FromRgb(0xE7, 0xE6, 0xE6), Color.FromRgb(0x44, 0x54, 0x6A), Color.FromRgb(0x44, 0x72, 0xC4),
            Color.FromRgb(0xED, 0x7D, 0x31), Color.FromRgb(0xA5, 0xA5, 0xA5), Color.FromRgb(0xFF, 0xC0, 0x00), Color.FromRgb(0x5B, 0x9B, 0xD5),
            Color.FromRgb(0x70, 0xAD, 0x47), Color.FromRgb(0xC0, 0x00, 0x00), Colors.Red, Color.FromRgb(0xFF, 0x99, 0x00), Colors.Yellow,
            Color.FromRgb(0x92, 0xD0, 0x50), Color.FromRgb(0x00, 0xB0, 0x50), Color.FromRgb(0x00, 0xB0, 0xF0), Color.FromRgb(0x00, 0x70, 0xC0),
            Color.FromRgb(0x00, 0x20, 0x60), Color.FromRgb(0x70, 0x30, 0xA0)
        };

        private Color? background;
        private Color patternColor = Colors.Black;
        private EPatternType patternType;

        public FillPageViewModel(Format format, bool withPatterns)
        {
            WithPatterns = withPatterns;
            Pattern pattern = format?.Pattern;
            if (pattern?.Type == EPatternType.xlPatternSolid)
                background = pattern.ForeColor;
            else if (pattern?.Type != null && pattern.Type != EPatternType.xlPatternNone)
            {
                patternType = pattern.Type.Value;
                patternColor = pattern.ForeColor ?? Colors.Black;
                background = pattern.BackColor;
            }
            Palette = PaletteColors.Select(color => new ColorItem { Brush = new SolidColorBrush(color), AutomationId = color.ToString() }).ToList();
            NoColorCommand = new DelegateCommand(() => BackgroundColor = null);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True when the page offers a pattern beside the fill colour.</summary>
        public bool WithPatterns { get; }

        public List<ColorItem> Palette { get; }

        public IEnumerable<EPatternType> PatternTypes => Enum.GetValues(typeof(EPatternType)).Cast<EPatternType>()
            .Where(type => type != EPatternType.xlPatternSolid);

        public ICommand NoColorCommand { get; }

        /// <summary>The background colour; null for no fill.</summary>
        public Color? BackgroundColor
        {
            get => background;
            set { background = value; Changed(nameof(BackgroundColor)); Changed(nameof(PreviewBrush)); }
        }

        /// <summary>The palette's item of the background colour; picking one sets it.</summary>
        public ColorItem SelectedPaletteItem
        {
            get => Palette.FirstOrDefault(item => item.Brush.Color == background);
            set
            {
                if (value != null)
                    BackgroundColor = value.Brush.Color;
            }
        }

        public Color PatternColor
        {
            get => patternColor;
            set { patternColor = value; Changed(nameof(PatternColor)); }
        }

        /// <summary>The pattern over the background (xlPatternNone: a plain fill).</summary>
        public EPatternType PatternType
        {
            get => patternType;
            set { patternType = value; Changed(nameof(PatternType)); }
        }

        public Brush PreviewBrush => background == null ? Brushes.Transparent : new SolidColorBrush(background.Value);

        public bool IsModified { get; private set; }

        public Pattern Result
        {
            get
            {
                if (WithPatterns && patternType != EPatternType.xlPatternNone)
                    return new Pattern { Type = patternType, ForeColor = patternColor, BackColor = background };
                return background == null
                    ? new Pattern { Type = EPatternType.xlPatternNone }
                    : new Pattern { Type = EPatternType.xlPatternSolid, ForeColor = background };
            }
        }

        private void Changed(string name)
        {
            IsModified = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            if (name == nameof(BackgroundColor))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPaletteItem)));
        }
    }
}
