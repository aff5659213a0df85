/*
 * Runs the dialog that asks the user to make this app the default handler, and reports the outcome
 * to analytics. Opening records a popup-shown event. The set-default command calls
 * DefaultAppService and then closes. Closing records a popup-clicked event whose option says
 * whether that command succeeded, and the do-not-show-again choice is saved only when that option
 * was shown. OnDialogOpened must run before OnDialogClosed, because it creates the user-flow data
 * that the close event reuses.
 */
using Cloud = MiraLor.Cloud;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Windows;
using MiraLor.Utils;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace PDFEditorApp.ViewModels
{
    using Analytics = MiraLor.Utils.Analytics;

    internal class DefaultAppDialogViewModel : DialogAware
    {
        #region Construction and initialization
        private readonly Analytics.IGA4Analytics ga4Analytics;
        private readonly DefaultAppService defaultAppService;
        private readonly ILogger logger;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly IDeploymentContext deploymentContext;

        public DefaultAppDialogViewModel(
            Analytics.IGA4Analytics ga4Analytics,
            DefaultAppService defaultAppService,
            ILogger logger,
            IApplicationSettingsRepository applicationSettingsRepository,
            IDeploymentContext deploymentContext)
        {
            this.ga4Analytics = ga4Analytics;
            this.defaultAppService = defaultAppService;
            this.logger = logger;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.deploymentContext = deploymentContext;
            SetDefaultAppCommand = new DelegateCommand(SetDefaultApp);
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            var parameters = (Dialogs.Parameters.DefaultAppDialogParameters)dialogParameters;
            ShowDoNotShowAgainOption = parameters.ShowDoNotShowAgainOption;

            userFlowData = new Analytics.PopupShownUserFlowData(parameters.TriggeredBy, "DefaultAppInstructionsDialog", MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode);
            ga4Analytics.TrackPopupShown(userFlowData);
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Windows 11 builds start at 22000, so only the build number is compared.
        /// </summary>
        public bool IsWindows11OrHigher => Environment.OSVersion.Version.Build >= 22000;

        public bool ShowDoNotShowAgainOption { get; private set; }

        public bool DoNotShowAgainChecked { get; set; }

        public ICommand SetDefaultAppCommand { get; }
        #endregion

        #region Private methods
        private void SetDefaultApp()
        {
            try
            {
                // The app name passed to the service depends only on whether the deployment is a
                // package.
                string defaultAppName = (deploymentContext.DeploymentType.IsPackage()) ?
                    "OfficeSuitePdf" : "PDF Extra";

                defaultAppService.SetDefaultApp(defaultAppName);
                // Set before the close request so the close handler reports the "Settings" option.
                // On an exception the flag stays false, the error is logged and the dialog stays
                // open.
                setDefaultAppClicked = true;
                RaiseRequestClose(null);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }
        #endregion

        private MiraLor.Utils.Analytics.PopupShownUserFlowData userFlowData;
        private bool setDefaultAppClicked;

        public override void OnDialogClosed()
        {
            // The action stays empty unless the suppress setting is written below.
            var action = string.Empty;
            var option = setDefaultAppClicked ? "Settings" : "Dismiss";
            if (ShowDoNotShowAgainOption && DoNotShowAgainChecked)
            {
                // Saves the prompt suppression only when the option was both shown and checked.
                applicationSettingsRepository.Write((IFileAssociationSettings settings) => settings.SuppressFileAssociationsPrompt = true);
                action = "DoNotShowAgain";
            }
            ga4Analytics.TrackPopupClicked(userFlowData, option, action);
        }
    }
}
