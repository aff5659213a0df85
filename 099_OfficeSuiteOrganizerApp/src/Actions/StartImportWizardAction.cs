/*
 * Opens the import wizard modally for a StartImportWizardNotification, passing the notification's
 * ImportGroupType as the wizard's initial group type. StartImportWizard is public, so code can
 * also call it directly, and it does nothing while the "Import" feature is locked.
 */
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.ImportWizard.Windows;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels;
using System.Windows;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using MiraLor;

namespace OfficeSuite.Organizer.App.Actions
{
    public class StartImportWizardAction : TriggerAction<FrameworkElement>
    {
        public IImportWizardWindowFactory ImportWizardWindowFactory { get; set; }

        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs<object> interactionRequestEventArgs)
            {
                if (interactionRequestEventArgs.Context is StartImportWizardNotification startImportWizardNotification)
                {
                    // Requests with any other context type are ignored.
                    StartImportWizard(startImportWizardNotification.ImportGroupType);
                }
            }
        }
        public void StartImportWizard(ImportGroupType importGroupType)
        {
            // "Import" is the same feature id that OrganizerLockedFeatures registers for the
            // import dialog.
            if (!EldaNix.Current.FeatureIsLocked("Import"))
            {
                // The casts below throw InvalidCastException unless the factory returns an
                // ImportWizardWindow whose DataContext is an ImportWizardMainViewModel.
                var importWizard = ImportWizardWindowFactory.CreateImportWizardWindow();
                ((ImportWizardMainViewModel)((ImportWizardWindow) importWizard).DataContext).Context.InitialImportGroupType =
                    importGroupType;
                // The initial group type is set before this blocking call, so the wizard already
                // sees it when it first shows.
                importWizard.ShowDialog();
            }
        }
    }
}
