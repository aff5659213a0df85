using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using ExcelLibInterop;
using MiraLor;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The Border page of the Format Cells dialogs. Each edge reads true when it has a line, false when it has none and
    /// null while the selection mixes it or the page has not touched it; setting an edge draws it with the page's line
    /// (style, weight and colour) or takes its line away. OutsideBorders are the selection's outer edges and diagonals,
    /// InnerHBorder and InnerVBorder the lines between its cells (null: unchanged). A conditional format's page
    /// (conditional) edits the four outer edges only.
    /// </summary>
    public class BordersPageViewModel : INotifyPropertyChanged
    {
        private EBorderStyle lineStyle = EBorderStyle.XlContinuous;
        private EBorderWeight lineWeight = EBorderWeight.XlHairline;
        private Color lineColor = Colors.Black;

        public BordersPageViewModel(Format format, bool conditional)
        {
            CanSetInside = !conditional;
            OutsideBorders = format?.Borders == null ? new Borders() : format.Borders.Clone();
            NoneCommand = new DelegateCommand(() => SetAll(false, !conditional));
            OutlineCommand = new DelegateCommand(() => { Top = true; Bottom = true; Left = true; Right = true; });
            InsideCommand = new DelegateCommand(() => { InsideHorizontal = true; InsideVertical = true; }, () => !conditional);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>False on a conditional format's page, which has no inner edges or diagonals.</summary>
        public bool CanSetInside { get; }

        public bool IsModified { get; private set; }

        public Borders OutsideBorders { get; }

        public Border InnerHBorder { get; private set; }

        public Border InnerVBorder { get; private set; }

        public IEnumerable<EBorderStyle> LineStyles => Enum.GetValues(typeof(EBorderStyle)).Cast<EBorderStyle>()
            .Where(style => style != EBorderStyle.Empty && style != EBorderStyle.XlLineStyleNone);

        public IEnumerable<EBorderWeight> LineWeights => Enum.GetValues(typeof(EBorderWeight)).Cast<EBorderWeight>();

        public EBorderStyle LineStyle
        {
            get => lineStyle;
            set { lineStyle = value; Changed(nameof(LineStyle)); }
        }

        public EBorderWeight LineWeight
        {
            get => lineWeight;
            set { lineWeight = value; Changed(nameof(LineWeight)); }
        }

        public Color LineColor
        {
            get => lineColor;
            set { lineColor = value; Changed(nameof(LineColor)); }
        }

        public ICommand NoneCommand { get; }

        public ICommand OutlineCommand { get; }

        public ICommand InsideCommand { get; }

        public bool? Top { get => State(OutsideBorders.Top); set { OutsideBorders.Top = Line(value); Edited(nameof(Top)); } }

        public bool? Bottom { get => State(OutsideBorders.Bottom); set { OutsideBorders.Bottom = Line(value); Edited(nameof(Bottom)); } }

        public bool? Left { get => State(OutsideBorders.Left); set { OutsideBorders.Left = Line(value); Edited(nameof(Left)); } }

        public bool? Right { get => State(OutsideBorders.Right); set { OutsideBorders.Right = Line(value); Edited(nameof(Right)); } }

        /// <summary>The diagonal from the top left corner down to the bottom right.</summary>
        public bool? DiagonalDown { get => State(OutsideBorders.DiagonalLeft); set { OutsideBorders.DiagonalLeft = Line(value); Edited(nameof(DiagonalDown)); } }

        /// <summary>The diagonal from the bottom left corner up to the top right.</summary>
        public bool? DiagonalUp { get => State(OutsideBorders.DiagonalRight); set { OutsideBorders.DiagonalRight = Line(value); Edited(nameof(DiagonalUp)); } }

        public bool? InsideHorizontal { get => State(InnerHBorder); set { InnerHBorder = Line(value); Edited(nameof(InsideHorizontal)); } }

        public bool? InsideVertical { get => State(InnerVBorder); set { InnerVBorder = Line(value); Edited(nameof(InsideVertical)); } }

        private static bool? State(Border border) =>
            border == null || border.Style == EBorderStyle.Empty ? (bool?)null : border.Style != EBorderStyle.XlLineStyleNone;

        private Border Line(bool? on) => on == null ? null
            : on.Value ? new Border { Style = lineStyle, Weight = lineWeight, Color = lineColor }
            : new Border { Style = EBorderStyle.XlLineStyleNone };

        private void SetAll(bool on, bool withInner)
        {
            Top = on; Bottom = on; Left = on; Right = on;
            if (withInner)
            {
                DiagonalDown = on; DiagonalUp = on; InsideHorizontal = on; InsideVertical = on;
            }
        }

        private void Edited(string name)
        {
            IsModified = true;
            Changed(name);
        }

        private void Changed(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
