/*
 * Lists the selectable dash styles for an annotation border and applies the chosen one to an
 * AnnotationView. Each LineDashType maps to a list of dash lengths. The constructor finds the
 * current style by matching the view's BorderDashPattern against these lists. Selecting a style,
 * through SetLineStyleCommand or the SelectedStyle setter, writes a copy of that list to the view
 * and updates CurrentLineStyle. It then raises change notifications for CurrentLineStyle and
 * SelectedStyle and fires LineStyleChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PDF.Controls.Annotations;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFCommon.ViewModels
{
    public class AnnotationLineStylesViewModel : BindableBase
    {
        private readonly DelegateCommand<object> setLineStyleCommand;
        private readonly AnnotationView view;

        public EventHandler LineStyleChanged;

        public double BorderWidth { get; set; }

        /// <summary>
        /// LD_SOLID maps to an empty list, so a view whose dash pattern is empty is read as solid.
        /// </summary>
        private readonly Dictionary<LineDashType, IEnumerable<double>> stylesMapping = new Dictionary<LineDashType, IEnumerable<double>>
        {
            { LineDashType.LD_SOLID, new List<double> { } },
            { LineDashType.LD_SYS_DASH, new List<double> { 5, 4 } },
            { LineDashType.LD_SYS_DOT, new List<double> { 1 } },
            { LineDashType.LD_SYS_DASH_DOT, new List<double> { 1, 3, 5, 3 } },
            { LineDashType.LD_SYS_DASH_DOT_DOT, new List<double> { 5, 3, 1, 3, 1, 3 } },
            { LineDashType.LD_DOT, new List<double> { 1, 5 } },
            { LineDashType.LD_DASH, new List<double> { 7, 4 } },
            { LineDashType.LD_LONG_DASH, new List<double> { 10, 4 } },
            { LineDashType.LD_DASH_DOT, new List<double> { 7, 4, 1, 4 } },
            { LineDashType.LD_LONG_DASH_DOT, new List<double> { 10, 4, 1, 4 } },
            { LineDashType.LD_LONG_DASH_DOT_DOT, new List<double> { 10, 4, 1, 4, 1, 4 } }
        };

        /// <summary>
        /// Holds the same eleven types as stylesMapping, each exactly once, which SingleOrDefault
        /// in SelectedStyle requires.
        /// </summary>
        public List<LineStyleItemViewModel> LineStyles { get; } = new List<LineStyleItemViewModel>
        {
            new LineStyleItemViewModel(LineDashType.LD_SOLID),
            new LineStyleItemViewModel(LineDashType.LD_SYS_DASH),
            new LineStyleItemViewModel(LineDashType.LD_SYS_DOT),
            new LineStyleItemViewModel(LineDashType.LD_SYS_DASH_DOT),
            new LineStyleItemViewModel(LineDashType.LD_SYS_DASH_DOT_DOT),
            new LineStyleItemViewModel(LineDashType.LD_DOT),
            new LineStyleItemViewModel(LineDashType.LD_DASH),
            new LineStyleItemViewModel(LineDashType.LD_LONG_DASH),
            new LineStyleItemViewModel(LineDashType.LD_DASH_DOT),
            new LineStyleItemViewModel(LineDashType.LD_LONG_DASH_DOT),
            new LineStyleItemViewModel(LineDashType.LD_LONG_DASH_DOT_DOT)
        };

        public LineDashType CurrentLineStyle { get; private set; }

        public LineStyleItemViewModel SelectedStyle
        {
            // Null when no item has the current dash type.
            get => LineStyles.SingleOrDefault(s => s.DashType == CurrentLineStyle);
            // A null value throws here, because DashType is read from it.
            set => SetLineStyle(value.DashType);
        }

        public AnnotationLineStylesViewModel(AnnotationView view)
        {
            this.view = view;
            // Matching compares values in order, including repeats, so a pattern must equal an
            // entry exactly. A pattern with no match yields default(LineDashType).
            CurrentLineStyle = stylesMapping.FirstOrDefault(sm => sm.Value.SequenceEqual(view.BorderDashPattern)).Key;
            this.setLineStyleCommand = new DelegateCommand<object>(this.SetLineStyle);
        }

        protected virtual void OnLineStyleChanged()
        {
            LineStyleChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public ICommand SetLineStyleCommand
        {
            get { return this.setLineStyleCommand; }
        }

        private void SetLineStyle(object type)
        {
            // The parameter must be a boxed LineDashType. A type missing from stylesMapping yields
            // a null list, and ToList then throws. ToList hands the view a new list, so later
            // edits to the view's pattern leave the mapping unchanged.
            view.BorderDashPattern = stylesMapping.FirstOrDefault(sm => sm.Key == (LineDashType)type).Value.ToList();
            CurrentLineStyle = (LineDashType)type;
            RaisePropertyChanged("CurrentLineStyle");
            // SelectedStyle is derived from CurrentLineStyle, so both names are announced.
            RaisePropertyChanged("SelectedStyle");
            OnLineStyleChanged();
        }
    }
}
