/*
 * Backs a dialog offering to set up a drive folder, exposing three commands and a PerformClose
 * flag that a view can bind to. Setup tries to launch an external process, shows a localized error
 * box if that throws, then requests close; Not now only requests close. When the closed command
 * runs, the not-now setting is saved unless setup was attempted first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QuareFen.Logging;
using MiraLor.Cloud;
using OfficeSuite.Localization;
using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class DriveTipOfTheDayViewModel : BindableBase
    {
        private bool performClose;

        /// <summary>
        /// Set in finally, so a failed launch still counts as an attempt and keeps Closed from
        /// saving the not-now setting.
        /// </summary>
        private bool setupMyDriveCalled;

        public DriveTipOfTheDayViewModel()
        {
            SetupMyDriveFolderCommand = new DelegateCommand(SetupMyDriveFolder);
            NotNowCommand = new DelegateCommand(NotNow);
            ClosedCommand = new DelegateCommand(Closed);
        }

        public ICommand SetupMyDriveFolderCommand { get; }

        public ICommand NotNowCommand { get; }

        public ICommand ClosedCommand { get; }

        public bool PerformClose
        {
            get => performClose;
            // SetProperty raises change notification only when the value actually differs.
            private set => SetProperty(ref performClose, value);
        }

        private void NotNow()
        {
            PerformClose = true;
        }

        private void Closed()
        {
            if (!setupMyDriveCalled)
            {
                AppSettings.SetSetupDriveNotNowSeleted(true);
            }
        }

        private void SetupMyDriveFolder()
        {
            try
            {
                ProcessStarter processStarter = new ProcessStarter();
                processStarter.StartTelreZo();
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(DriveTipOfTheDayViewModel), $"Cannot start: '{"TelreZo.exe"}' {ex}");

                GaldeTix.Show(
                    Application.Current.MainWindow,
                    LocalizersRegistry.Localize("OSM_GenericErrorMessage"),
                    LocalizersRegistry.Localize("ErrorTitle"),
                    GaldeTixButton.OK,
                    GaldeTixImage.Hand);
            }
            finally
            {
                setupMyDriveCalled = true;
            }

            PerformClose = true;
        }
    }
}
