/*
 * Backs the Sheets preferences page. Each option is bound to one of three places: the shared
 * settings store in ExcelSharedSettings, the spreadsheet engine through ExcelLibInterop, or a
 * local data-loss banner setting. Properties backed by the store read from it directly and, when
 * written, replace the stored settings with a whole new object. A store-change event re-raises the
 * matching notifications, so the page follows changes made elsewhere. Engine state (ignored errors
 * and 1904 date mode) is cached in fields that only the Refresh methods update. Changes to that
 * state go through edit commands built by ViewModelsFactory.
 */
namespace Spreadsheet.ViewModels.FileMenu.Settings
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using MiraLor;
    using MiraLor.Banderols.UI.PossibleDataLossBanderol;
    using MiraLor.Commands;
    using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
    using MiraLor.Utils;
    using Spreadsheet.EventSources;
    using Spreadsheet.Utils;
    using OfficeSuite.Localization.Resources;
    using QuareFen.Localization.Resources;

    using EditCommandAttribute = MiraLor.Commands.EditCommandAttribute;

    public class SheetsPreferencesViewModel : SelectableItemViewModel
    {
        /// <summary>
        /// Clears the engine's ignored errors, then re-reads the flag so HasIgnoredErrors follows
        /// the engine. It also asks the open document to refresh its data issues; when no document
        /// is open, that last step is skipped.
        /// </summary>
        [EditCommand(Factory = "global::Spreadsheet.ViewModels.ViewModelsFactory.EditCommandFactory()")]
        private void ResetIgnoredErrors()
        {
            ExcelLibInterop.ExcelLib.ResetIgnoredErrors();
            RefreshIgnoredErrors();
            ViewModelsFactory.DocumentViewModelOrNull?.RefreshDataIssues();
        }

        /// <summary>
        /// After the engine switch, RefreshDateSystem re-reads the mode, so UseDate1904 reports the
        /// mode the engine holds rather than the value that was requested.
        /// </summary>
        [EditCommand(Factory = "global::Spreadsheet.ViewModels.ViewModelsFactory.EditCommandFactory()")]
        private void SetDate1904System(bool date1904)
        {
            ExcelLibInterop.ExcelLib.SetDateMode1904(date1904);
            RefreshDateSystem();
        }

        /// <summary>
        /// ShouldDisplayDataLossBanderol exposes the inverse of this object's IsDisabled flag.
        /// </summary>
        private PossibleDataLossBanderolSettngs _dataLossSettings;

        /// <summary>
        /// Limits the restart message to at most one showing per instance, however many times
        /// UseLocalizedFunctions is toggled.
        /// </summary>
        private bool _restartDialogShown;
        private bool _hasIgnoredErrors;
        /// <summary>
        /// Cached engine date mode, assigned only in RefreshDateSystem; the UseDate1904 setter
        /// never writes it directly.
        /// </summary>
        private bool _useDate1904;
        private bool _canUseDate1904;

        /// <summary>
        /// Created lazily by ResetIgnoredErrorsCommand on first access.
        /// </summary>
        private ICommand __resetIgnoredErrorsCommand;

        private ICommand __setDate1904SystemCommand;

        public SheetsPreferencesViewModel()
           : base(
                 string.Format(SharedStrings.FileMenuSettings_CurrentApp_Preferences, InternationalStrings.SheetsShortApplicationName),
                 "SheetsPreferences",
                 "SheetsPreferencesItem")
        {
            _dataLossSettings = new PossibleDataLossBanderolSettngs();

            // Lets the page follow shared-setting changes that are made outside this view model.
            GlobalControlEvents.SharedSettingsChanged += GlobalControlEvents_SharedSettingsChanged;
        }

        private void GlobalControlEvents_SharedSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps each changed store entry to the bound property. ErrorChecking holds two flags,
            // so both of its properties are raised. Names not listed here are ignored.
            switch (e.PropertyName)
            {
                case nameof(Spreadsheet.Utils.ExcelSharedSettings.AutoComplete):
                    RaisePropertyChanged(nameof(ShouldAutoComplete));
                    break;

                case nameof(Spreadsheet.Utils.ExcelSharedSettings.UseLocalizedFunctions):
                    RaisePropertyChanged(nameof(UseLocalizedFunctions));
                    break;

                case nameof(Spreadsheet.Utils.ExcelSharedSettings.ScaleContentToLocalePaper):
                    RaisePropertyChanged(nameof(ScaleContentToLocalePaper));
                    break;

                case nameof(Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking):
                    RaisePropertyChanged(nameof(BackgroundErrorChecking));
                    RaisePropertyChanged(nameof(NumberAsTextErrorCheck));
                    break;

                case nameof(Spreadsheet.Utils.ExcelSharedSettings.KeepDatesBetweenWorkbooks):
                    RaisePropertyChanged(nameof(KeepDatesBetweenWorkbooks));
                    break;
            }
        }

        public bool IsUseLocalizedFunctionsVisible
        {
            get
            {
                // The localized resource works as a flag: any value other than "0" makes the
                // option visible.
                return OfficeStrings.SheetsHasLocalizedFunctions != "0";
            }
        }

        public bool ShouldDisplayDataLossBanderol
        {
            get
            {
                return !_dataLossSettings.IsDisabled;
            }

            set
            {
                // The value is inverted, so turning the banner display on clears IsDisabled.
                _dataLossSettings.IsDisabled = !value;
                RaisePropertyChanged(nameof(ShouldDisplayDataLossBanderol));
            }
        }

        public bool ScaleContentToLocalePaper
        {
            get
            {
                return Spreadsheet.Utils.ExcelSharedSettings.ScaleContentToLocalePaper.Enabled;
            }

            set
            {
                // The store takes whole settings objects, so a new one is built holding only the
                // new value.
                var settings = new ScaleContentToLocalePaperSettings
                {
                    Enabled = value,
                };

                Spreadsheet.Utils.ExcelSharedSettings.ScaleContentToLocalePaper = settings;
                RaisePropertyChanged(nameof(ScaleContentToLocalePaper));
            }
        }

        public bool BackgroundErrorChecking
        {
            get
            {
                return Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking.BackgroundChecking;
            }

            set
            {
                // ErrorCheckingSettings carries two flags, so the other flag is copied from the
                // current settings. For example, {BackgroundChecking true, NumberAsText false} set
                // to false becomes {false, false}, and NumberAsText is kept.
                ErrorCheckingSettings originalSettings = Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking;

                var settings = new ErrorCheckingSettings
                {
                    BackgroundChecking = value,
                    NumberAsText = originalSettings.NumberAsText,
                };

                Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking = settings;
                RaisePropertyChanged(nameof(BackgroundErrorChecking));
            }
        }

        public bool NumberAsTextErrorCheck
        {
            get
            {
                return Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking.NumberAsText;
            }

            set
            {
                // Mirrors BackgroundErrorChecking: the background flag is copied so that only
                // NumberAsText changes.
                ErrorCheckingSettings originalSettings = Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking;

                var settings = new ErrorCheckingSettings
                {
                    BackgroundChecking = originalSettings.BackgroundChecking,
                    NumberAsText = value,
                };

                Spreadsheet.Utils.ExcelSharedSettings.ErrorChecking = settings;
                RaisePropertyChanged(nameof(NumberAsTextErrorCheck));
            }
        }

        public bool HasIgnoredErrors
        {
            get => _hasIgnoredErrors;
            private set => SetProperty(ref _hasIgnoredErrors, value);
        }

        public void RefreshIgnoredErrors()
        {
            // Queries the engine directly; calling this is the only way HasIgnoredErrors changes.
            HasIgnoredErrors = ExcelLibInterop.ExcelLib.HasIgnoredErrors();
        }

        public bool UseDate1904
        {
            get => _useDate1904;
            set
            {
                // The command runs only when the requested value differs from the cached one. The
                // notification is raised in every case, so a checkbox re-reads the cached value.
                // For example, with a cached false, checking the box runs SetDate1904System(true).
                // If the engine stays in the 1900 mode, UseDate1904 still reports false and the
                // box unchecks.
                if (value != _useDate1904)
                {
                    SetDate1904SystemCommand.Execute(value);
                }

                RaisePropertyChanged(nameof(UseDate1904));
            }
        }

        public bool CanUseDate1904
        {
            get => _canUseDate1904;
            private set => SetProperty(ref _canUseDate1904, value);
        }

        public void RefreshDateSystem()
        {
            // The field is written directly so the setter, and with it the command, is bypassed;
            // the notification therefore has to be raised by hand.
            _useDate1904 = ExcelLibInterop.ExcelLib.IsDateMode1904;
            RaisePropertyChanged(nameof(UseDate1904));

            // Re-evaluated together with the mode, so the option's enabled state follows the
            // engine's current document.
            CanUseDate1904 = ExcelLibInterop.ExcelLib.CanSetDateMode1904();
        }

        public bool KeepDatesBetweenWorkbooks
        {
            get
            {
                return Spreadsheet.Utils.ExcelSharedSettings.KeepDatesBetweenWorkbooks.Enabled;
            }

            set
            {
                var settings = new KeepDatesBetweenWorkbooksSettings
                {
                    Enabled = value,
                };

                // Written both to the store and to the engine, so the running engine follows the
                // new choice straight away.
                Spreadsheet.Utils.ExcelSharedSettings.KeepDatesBetweenWorkbooks = settings;
                ExcelLibInterop.ExcelLib.KeepDatesBetweenWorkbooks = value;
                RaisePropertyChanged(nameof(KeepDatesBetweenWorkbooks));
            }
        }

        public bool ShouldAutoComplete
        {
            get
            {
                return Spreadsheet.Utils.ExcelSharedSettings.AutoComplete.AutoComplete;
            }

            set
            {
                var settings = new AutoCompleteSettings
                {
                    AutoComplete = value,
                };

                Spreadsheet.Utils.ExcelSharedSettings.AutoComplete = settings;
                RaisePropertyChanged(nameof(ShouldAutoComplete));
            }
        }

        public bool UseLocalizedFunctions
        {
            get
            {
                return Spreadsheet.Utils.ExcelSharedSettings.UseLocalizedFunctions.UseLocalizedFunctions;
            }

            set
            {
                // Comparing against the stored value means that setting the same value again
                // neither rewrites the store nor triggers the restart message.
                if (value != Spreadsheet.Utils.ExcelSharedSettings.UseLocalizedFunctions.UseLocalizedFunctions)
                {
                    Spreadsheet.Utils.ExcelSharedSettings.UseLocalizedFunctions = new UseLocalizedFunctionsSettings
                    {
                        UseLocalizedFunctions = value,
                    };

                    RaisePropertyChanged(nameof(UseLocalizedFunctions));

                    if (!_restartDialogShown)
                    {
                        _restartDialogShown = true;

                        // BeginInvoke queues the message, so it appears after this setter has
                        // returned rather than during the binding update.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            GaldeTix.Show(SharedStrings.miSettingsSystemRestart, InternationalStrings.SheetsApplicationName);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Built on first access and cached in the backing field. It is wrapped by the same edit
        /// command factory that the EditCommand attribute names.
        /// </summary>
        public ICommand ResetIgnoredErrorsCommand => __resetIgnoredErrorsCommand ??= ViewModelsFactory.EditCommandFactory().Create(
            new MiraLor.DelegateCommand(_ => ResetIgnoredErrors()));

        /// <summary>
        /// The typed command passes its bool parameter to SetDate1904System; the UseDate1904 setter
        /// supplies the requested value as that parameter.
        /// </summary>
        public ICommand SetDate1904SystemCommand => __setDate1904SystemCommand ??= ViewModelsFactory.EditCommandFactory().Create(
            new TypedDelegateCommand<bool>(SetDate1904System));
    }
}
