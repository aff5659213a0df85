using MiraLor;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Input;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Data;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    ///     The activities window.
    /// </summary>
    public partial class ActivitiesWindow : DialogWindowBase
    {
        /// <summary>
        /// Layout and content come from the XAML.
        /// </summary>
        public ActivitiesWindow()
        {
            InitializeComponent();
        }
    }
}
