/*
 * A UserControl that only loads its markup, plus WidthStrokeViewModel, which reads and sets the
 * selected shapes' line width through the shape editor and builds the preset width menu items.
 * Widths set through StrokeWidth pass commit false, while preset clicks pass commit true.
 */
using MiraLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Fluent;
using QuareFen.Wpf.Controls.Behaviors;

namespace MiraLor.Controls
{
    public partial class StrokeWidthView : UserControl
    {
        public StrokeWidthView()
        {
            InitializeComponent();
        }
    }

    public class WidthStrokeViewModel : BaseShapeStrokeViewModel
    {
        public WidthStrokeViewModel(IShapeGenericEdit<DocumentLibrary.IShapeLineEditor> implementer)
            : base(implementer)
        {
        }

        public decimal? StrokeWidth
        {
            // Null when there is no editor or when the selected shapes have differing widths, so
            // no single width is shown.
            get => (decimal?)(IShapeEditor?.selectionHasSameLineWidth() == true
                ? IShapeEditor?.getLineWidth()
                : null);
            // A cleared value sets width 0.
            set => SetStrokeWidth((float)(value ?? 0), false);
        }
        /// <summary>
        /// Each read returns a new command, whose argument is the preset width.
        /// </summary>
        public ICommand ShapeLineWidthCmd =>
            new TypedDelegateCommand<float>(arg => SetStrokeWidth(arg, true));

        private void SetStrokeWidth(float width, bool commit)
        {
            SetShapeFillProperty(() =>
            {
                IShapeEditor.setLineWidth(width);
                NotifyPropertyChanged(nameof(StrokeWidth));
            }, commit);
        }

        /// <summary>
        /// Unlike StrokeWidth, this is never null: it falls back to 0 when there is no editor.
        /// </summary>
        public decimal StartStrokeWidth => (decimal)(IShapeEditor?.getLineWidth() ?? 0);
        // ----------------------------------------------------------------------------
        // predefined line widths

        public IEnumerable<Fluent.MenuItem> PredefinedLineWidths =>
            new[]
                {1, 1.15f, 1.5f, 2, 2.5f, 3}.Select(FromFloat);

        /// <summary>
        /// One converter instance is shared by every preset item.
        /// </summary>
        static readonly LineWidthConverter LineWidthConverter = new LineWidthConverter();
        static Fluent.MenuItem FromFloat(float f)
        {
            var result = new Fluent.MenuItem();
            result.Header = f;
            result.CommandParameter = f;
            MenuItemBehavior.SetIconColumnWidth(result, 24);
            // Inside a drop-down button, a picked preset runs its command and closes the drop-down.
            MenuItemBehavior.SetDisableParentContextMenuClosing(result, true);
            // Both bindings have no source, so they resolve against the item's inherited
            // DataContext, which must expose StrokeWidth and ShapeLineWidthCmd as this class does.
            result.SetBinding(System.Windows.Controls.MenuItem.IsCheckedProperty,
                new Binding(nameof(StrokeWidth)) { Converter = LineWidthConverter, ConverterParameter = f });
            result.SetBinding(System.Windows.Controls.MenuItem.CommandProperty, new Binding(nameof(ShapeLineWidthCmd)));
            return result;
        }
    }
}
