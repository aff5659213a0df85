using System;
using System.Windows.Controls;

namespace PowerPoint
{
    /// <summary>
    /// Interaction logic for OfficeSuiteSlideLayoutMenuItem.xaml
    /// </summary>
    public partial class OfficeSuiteSlideLayoutMenuItem : MenuItem
    {
        /// <summary>
        /// This is a layout entry for the new-slide menu. All of its content is defined in the
        /// XAML.
        /// </summary>
        public OfficeSuiteSlideLayoutMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>Raised when the entry is chosen, with the layout it shows (its data context).</summary>
        public event EventHandler<object> SelectionChanged;

        protected override void OnClick()
        {
            base.OnClick();
            SelectionChanged?.Invoke(this, DataContext);
        }
    }
}
