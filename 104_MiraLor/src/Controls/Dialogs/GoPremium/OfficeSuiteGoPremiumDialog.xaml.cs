/*
 * Opens a premium-upgrade dialog window whose bindings use a view model built from shared locator
 * services and the caller's trigger source.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using QuareFen.Core.Contracts;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.GoPremium
{
    public partial class OfficeSuiteGoPremiumDialog : TileWindow
    {
        public OfficeSuiteGoPremiumDialog(TriggeredBySource triggeredBy)
        {
            InitializeComponent();
            // The caller's trigger source goes to the view model alongside the dialogs,
            // premium-features and analytics services.
            DataContext = new OfficeSuiteGoPremiumViewModel(
                CommonServiceLocator.DialogsService, 
                CommonServiceLocator.PremiumFeatures, 
                CommonServiceLocator.GA4Analytics,
                triggeredBy);
        }
    }
}
