/*
 * Code-behind for the trial offer window: it loads the XAML, then sets its data context to a new
 * OfficeSuiteTrialViewModel built from the trigger source, the trial length and shared services
 * from CommonServiceLocator.
 */
using MiraLor.Utils.Analytics;
using OfficeSuite;
using System.Windows;

namespace MiraLor.Controls.Dialogs.Trial
{
    /// <summary>
    /// Interaction logic for OfficeSuiteTrialDialog.xaml
    /// </summary>
    public partial class OfficeSuiteTrialDialog : TileWindow
    {
        #region Constructors

        public OfficeSuiteTrialDialog(TriggeredBySource triggeredBy, int trialPeriod)
        {
            InitializeComponent();

            DataContext = new OfficeSuiteTrialViewModel(
                CommonServiceLocator.DialogsService,
                CommonServiceLocator.PremiumFeatures,
                CommonServiceLocator.GA4Analytics,
                triggeredBy,
                trialPeriod);
        }
        #endregion Constructors
    }
}
