/*
 * Keeps a list of item indices in step with the selection of the list box lb, so that the
 * selection can be bound as a dependency property. UpdateSource pushes the list box selection into
 * SelectedItems. Any new value, whether set or bound, returns through the change callback, which
 * reselects those items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Spreadsheet.Controls
{
    public partial class PivotFieldGroupControl : UserControl
    {
        public static readonly DependencyProperty SelectedItemsProperty =
                            DependencyProperty.Register("SelectedItems", typeof(List<int>), typeof(PivotFieldGroupControl),
                                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedItemsChanged)));

        
        public List<int> SelectedItems
        {
            get { return (List<int>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public PivotFieldGroupControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps each selected item to its index, so selecting the first and third items gives [0,
        /// 2]. A new list is built each time so that the property sees a different reference and
        /// its change callback fires.
        /// </summary>
        public void UpdateSource()
        {
            List<int> idxs = new List<int>();
            foreach (var item in lb.SelectedItems)
            {
                idxs.Add(this.lb.Items.IndexOf(item));
            }
            SelectedItems = idxs;
        }


        internal void SetSelectedItems(List<int> items)
        {
            // A null list leaves the current selection as it is.
            if (items != null)
            {
                lb.SelectedItems.Clear();
                foreach (var item in items)
                {
                    lb.SelectedItems.Add(this.lb.Items[item]);
                }
            }
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PivotFieldGroupControl control = d as PivotFieldGroupControl;
            control.SetSelectedItems(e.NewValue as List<int>);
        }

    }
}
