/*
 * Backs the scanner choice dialog. It lists the scanners the manager reports, preselects the last
 * used one, and lets the user add a scanner, open a scanner's properties, and turn on text
 * recognition with languages before starting. OnDialogOpened must run before the list is used,
 * because it takes the manager from the parameters and fills Scanners. Each change of selection is
 * written straight to the saved last-used scanner setting. Select enforces the premium and
 * language rules, sends scan launch analytics, and closes with the chosen scanner, the recognition
 * flag and the language codes.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using MiraLor;
using MiraLor.Device;
using MiraLor.DialogServices;
using MiraLor.Localization;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using PDF;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using PDFEditorApp.TagManager;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using PDFEditorApp.WIAScanners.Dialogs;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PDFEditorApp.WIAScanners
{
    public class SelectScannerViewModel : LanguagesBaseViewModel
    {
        ScannersManager manager;
        ScannerViewModel selectedScanner;
        private IGA4Analytics gA4Analytics;
        private List<ScannerViewModel> scanners;
        private readonly WIASettings wiaSettings;
        private bool shouldRecognizeText;
        private TriggeredByUserFlowData userFlowData;

        public SelectScannerViewModel(IUILanguageStore languageStore, IGA4Analytics gA4Analytics)
            : base(languageStore)
        {
            this.gA4Analytics = gA4Analytics;
            this.wiaSettings = new WIASettings();
            SelectCommand = new DelegateCommand(Select);
            AddScannerCommand = new DelegateCommand(AddScanner);
            CancelCommand = new DelegateCommand(Cancel);
            // Its enabled state is re-checked when HasScanners or SelectedScanner changes.
            ShowScannerPropertesCommand = new DelegateCommand(ShowScannerPropertes, CanShowScannerProperies)
                .ObservesProperty(() => HasScanners)
                .ObservesProperty(() => SelectedScanner);

            // Recognition starts from the saved preference only when OCR is available; otherwise
            // it is forced off.
            if (OCRVisibleHelper.OCRAvailable)
            {
                ShouldRecognizeText = SettingsHelper.ScanRecognizeText;
            }
            else
            {
                ShouldRecognizeText = false;
            }
        }

        /// <summary>
        /// a handler method called to initialize dialog model
        /// </summary>
        /// <param name="parameters">the parameters used by intialization</param>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Base handling runs first, then the scanner-specific parameters; other parameter
            // types leave Scanners unset.
            base.OnDialogOpened(parameters);
            ScanningDialogsParameters scanParameters = parameters as ScanningDialogsParameters;
            if (scanParameters != null)
            {
                manager = scanParameters.Manager;
                this.Title = scanParameters.Title;
                Scanners = manager.GetDevices();
                SelectScanner();
                this.userFlowData = new TriggeredByUserFlowData(scanParameters.TriggeredBy);
                // Scan begin is tracked once per opened dialog and tagged with the source that
                // triggered it.
                gA4Analytics.TrackScanBegin(this.userFlowData);
            }
        }

        public ICommand ShowScannerPropertesCommand { get; }
        public ICommand AddScannerCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand CancelCommand { get; }
        /// <summary>
        /// Reads Scanners directly, so the list must already be set.
        /// </summary>
        public bool HasScanners => Scanners.Count > 0;

        public bool ShouldRecognizeText
        {
            get
            {
                return shouldRecognizeText;
            }

            set
            {
                SetProperty(ref shouldRecognizeText, value);
            }
        }

        public List<ScannerViewModel> Scanners
        {
            get { return scanners; }
            private set { 
                SetProperty(ref scanners, value); 
                // HasScanners is computed from the list, so its change is raised here by hand;
                // ShowScannerPropertesCommand observes it.
                RaisePropertyChanged("HasScanners");
            }
        }

        public ScannerViewModel SelectedScanner
        {
            get { return selectedScanner; }
            set
            {
                // Every assignment, null included, overwrites the saved last-used scanner before
                // the property changes.
                wiaSettings.LastUsedScanner = value?.DeviceID;
                SetProperty(ref selectedScanner, value);
            }
        }

        /// <summary>
        /// Prefers the saved scanner by exact DeviceID match, else the first in the list. For
        /// example, saved "A" with list [B, C] assigns null, which also saves null, and then B.
        /// With an empty list the selection stays null.
        /// </summary>
        private void SelectScanner()
        {
            string lastUsedScanner = wiaSettings.LastUsedScanner;
            if (!string.IsNullOrWhiteSpace(lastUsedScanner))
            {
                SelectedScanner = Scanners.FirstOrDefault(s =>  s.DeviceID.Equals(lastUsedScanner));
            }
            
            if (SelectedScanner == null)
            {
                SelectedScanner = Scanners.FirstOrDefault();
            }
        }

        private void Cancel()
        {
            RaiseRequestClose(new SelectScannerResult(false, null));
        }

        private void Select()
        {
            // Recognition without Ultimate mode shows the upgrade dialog and leaves this dialog
            // open.
            if (this.ShouldRecognizeText && !MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsUltimate)
            {
                var feature = $"Premium Feature.{"Create From Scanner"}";

                var ultimateFlowData = new GA4UserFlowData("Create From Scanner",
                    MiraLor.Utils.Analytics.TriggeredBySource.CreateFromScanner);

                (new PdfEditorDialogService()).ShowUpgradePremiumToUltimateDialog(feature, ultimateFlowData);

                return;
            }

            var languages = (IEnumerable<string>)null;

            // The recognition choice is saved only when OCR is available, so a forced-off value
            // does not overwrite the saved preference.
            if (OCRVisibleHelper.OCRAvailable)
            {
                SettingsHelper.ScanRecognizeText = this.ShouldRecognizeText;
            }

            if (this.ShouldRecognizeText)
            {
                // Recognition with no language selected shows an error and keeps the dialog open.
                if (!HasSelectedLanguages)
                {
                    MiraLor.GaldeTix.Show(LocalizersRegistry.Localize("SelectOCRLanguageError"), this.Title);
                    return;
                }
                this.SaveSelectedLanguages();
                languages = this.SelectedLanguages.Select(x => x.LanguageCode).ToList();
            }

            this.gA4Analytics.TrackScanLaunch(this.userFlowData, this.ShouldRecognizeText, languages);
            // The success flag is whether a scanner is selected, so Select with an empty list
            // closes with false; languages stays null when recognition is off.
            RaiseRequestClose(new SelectScannerResult((SelectedScanner != null), SelectedScanner,  this.ShouldRecognizeText, languages));
        }

        private bool CanShowScannerProperies()
        {
            return SelectedScanner != null;
        }

        private void ShowScannerPropertes()
        {
            // Failures to connect or to show the properties are ignored, and the dialog stays as
            // it was.
            try
            {
                WIA.Device device = SelectedScanner.Connect();
                manager.ShowDeviceProperties(device);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the system add-device flow; the list refreshes only when AddFinished fires.
        /// </summary>
        private void AddScanner()
        {
            Devices devices = new Devices();
            devices.AddFinished += Devices_AddFinished;
            devices.Add();
        }

        /// <summary>
        /// Reloads the list, selects its first entry (which also saves it as last used), and
        /// detaches the handler so this Devices instance calls back only once.
        /// </summary>
        private void Devices_AddFinished(object sender, EventArgs e)
        {
            Scanners = manager.GetDevices();
            SelectedScanner = Scanners.FirstOrDefault();
            ((Devices)sender).AddFinished -= Devices_AddFinished;
        }
    }
}
