using MiraLor;
using Telerik.Windows.Controls;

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
