/*
 * Checks whether another deployment flavour of the app is installed next to the current one and,
 * if so, drives its removal. GetOtherInstallations maps the current DeploymentType to the two
 * other known types and keeps those the InstallationChecker reports installed.
 * RequestUninstallOtherInstallations acts on the first of them, either uninstalling an MSI bundle
 * after user consent or showing an MSIX uninstall dialog, and returns Continue or Exit to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Platform;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Dialogs.DialogParameters;
using MiraLor.Controls.Dialogs.MsiToMsixMigration;
using MiraLor.Installations;
using SynchronizerApp.Dialogs.DialogResults;

namespace SynchronizerApp.Deployment
{
    internal class InstallationGuard
    {
        /// <summary>
        /// Both codes are handed to IsBundleInstalled to locate the bundle when the other
        /// installation is MSIXCloud.
        /// </summary>
        private const string TelreZoBundleUpgradeCode = "{199C35C8-195E-4F4C-A597-E8A1AA428100}";
        private const string TelreZoLastReleaseBundleRegistryUpgradeCode = "{5507ede0-a538-4e04-ba33-90f306ba6295}";

        private readonly DeploymentType currentDeployment;
        private readonly IDialogService dialogService;
        private readonly ILogger logger;
        private readonly MsiUninstaller msiUninstaller;
        private readonly InstallationChecker installationChecker;

        public InstallationGuard(DeploymentType currentDeployment, IDialogService dialogService, ILogger logger)
        {
            this.currentDeployment = currentDeployment;
            this.dialogService = dialogService;
            this.logger = logger;
            msiUninstaller = new(logger);
            installationChecker = new();
        }

        /// <summary>
        /// Runs the full detection, with its logging, on every call; true if any other type is
        /// installed.
        /// </summary>
        public bool CheckForOtherInstallations()
        {
            if (GetOtherInstallations().Any())
            {
                return true;
            }
            return false;
        }

        public RequestUninstallResult RequestUninstallOtherInstallations()
        {
            try
            {
                var otherInstallations = GetOtherInstallations();
                // Only the first detected type is handled; with an empty list First throws and the
                // catch below turns that into Exit.
                var installation = otherInstallations.First();

                switch (installation)
                {
                    case DeploymentType.MSIXCloud:
                    {
                        var bundle = msiUninstaller.IsBundleInstalled(
                            TelreZoBundleUpgradeCode,
                            TelreZoLastReleaseBundleRegistryUpgradeCode);

                        // The bundle is uninstalled only if it is found and the user agrees; this
                        // branch returns Exit in every case.
                        if (bundle.IsInstalled)
                        {
                            var response = dialogService.AskUserToUninstallAnotherVersionOfTheApp();
                            if (response)
                            {
                                msiUninstaller.UninstallBundle(bundle.UninstallCommand);
                            }
                        }
                        else
                        {
                            logger.LogError("Bundle not found!");
                        }

                        return RequestUninstallResult.Exit;
                    }
                    case DeploymentType.MSIXCloudSideLoading:
                        return ShowUninstallMSIXWindow(new UninstallMsixDialogParameters(isSideLoading: false));
                    case DeploymentType.MSIXCloudSideLoadingSecondary:
                        return ShowUninstallMSIXWindow(new UninstallMsixDialogParameters(isSideLoading: true));
                    default:
                        return RequestUninstallResult.Exit;
                }
            }
            catch (Exception e)
            {
                // Any failure in detection, uninstall or showing the dialog is logged and reported
                // as Exit.
                logger.LogError("Uninstall request failed", e);
                return RequestUninstallResult.Exit;
            }
        }

        private RequestUninstallResult ShowUninstallMSIXWindow(UninstallMsixDialogParameters dialogParams)
        {
            // Stays Exit unless the callback receives an UninstallMsixDialogResult with
            // ContinueRequest true; only a callback that runs before the show call returns can
            // change what is returned.
            var uninstallResult = RequestUninstallResult.Exit;

            dialogService.ShowUninstallMSIXWindow(dialogParams,
                dialogResult =>
                {
                    if (dialogResult is UninstallMsixDialogResult result && result.ContinueRequest)
                    {
                        uninstallResult = RequestUninstallResult.Continue;
                    }
                });
            return uninstallResult;
        }

        private List<DeploymentType> GetOtherInstallations()
        {
            // Each known type lists the other two in a fixed order, which decides what First picks
            // when several are installed; any other type yields an empty list, so nothing is
            // detected.
            var allDeployments = currentDeployment switch
            {
                DeploymentType.MSIXCloudSideLoadingSecondary => [DeploymentType.MSIXCloud, DeploymentType.MSIXCloudSideLoading],
                DeploymentType.MSIXCloudSideLoading => [DeploymentType.MSIXCloud, DeploymentType.MSIXCloudSideLoadingSecondary],
                DeploymentType.MSIXCloud => [DeploymentType.MSIXCloudSideLoadingSecondary, DeploymentType.MSIXCloudSideLoading],
                _ => new List<DeploymentType>(),
            };

            List<DeploymentType> otherDeployments = new();

            foreach (var deployment in allDeployments)
            {
                if (installationChecker.IsTelreZoInstalled(deployment))
                {
                    logger.LogInfo($"Another installation detected {deployment}");
                    otherDeployments.Add(deployment);
                }
            }
            return otherDeployments;
        }
    }
}
