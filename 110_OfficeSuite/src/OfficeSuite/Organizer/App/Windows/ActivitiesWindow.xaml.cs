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

            // The list's Close button closes the window, once the list's view model has come from the container.
            Loaded += (s, e) =>
            {
                if (((System.Windows.Data.ObjectDataProvider)Resources["ActivitiesViewModel"]).Data is OfficeSuite.Organizer.Wpf.ViewModels.ActivitiesViewModel viewModel)
                {
                    var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
                    closeWindowAction.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.CloseInteraction }.Actions.Add(closeWindowAction);
                }
            };
        }
    }
}
