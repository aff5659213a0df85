/*
 * Extends the launcher view model with the survey flow. The constructor builds the survey address
 * and localizes the three perk texts. ContinueCommand shows the survey. When SurveyUrl is later
 * set to null, the survey counts as finished, which hides it. In package mode this also records in
 * the registries that the survey was shown.
 */
using MiraLor.Utils;
using OfficeSuite.ApplicationLauncher.CommandLine;
using OfficeSuite.Localization;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace OfficeSuite.ApplicationLauncher.ViewModels
{
    public class SurveyApplicationLauncherViewModel : ApplicationLauncherViewModel
    {
        private Uri surveyUrl;
        private readonly QuarefenRegistries registries;
        private bool showSurvey;
        private bool surveyFinished = false;
        private bool isPackage;

        public SurveyApplicationLauncherViewModel(ISurveyUrl surveyUrl, string languageCode, IModuleRunner runner, QuarefenRegistries registries, bool isPackage) : base(runner)
        {
            // The language code is appended to the base address: a base ending in "?lang=" plus
            // "de" gives "?lang=de". This runs while surveyUrl is still null, so the finish branch
            // in the setter cannot fire even though isPackage is assigned later.
            SurveyUrl = new Uri($"{surveyUrl.SurveyUrl}{languageCode}");
            this.registries = registries;
            this.isPackage = isPackage;
            ContinueCommand = new DelegateCommand(ShowSurveyAfterInstallation);

            Perks = new List<string>
            {
                LocalizersRegistry.Localize("FiveApps"),
                LocalizersRegistry.Localize("Compatible"),
                LocalizersRegistry.Localize("CloudServices")

            };
        }

        public Uri SurveyUrl
        {
            get => surveyUrl;
            set
            {
                // Only a change from a set address to null counts as finishing; setting null
                // again, or setting a new address, does not.
                if (surveyUrl != null && value == null)
                {
                    if (isPackage)
                    {
                        // The Boolean result is ignored, so a failed write does not stop the
                        // survey from being marked finished.
                        registries.TryWriteSurveyAfterInstallShown(true);
                    }

                    SurveyFinished = true;
                }

                SetProperty(ref surveyUrl, value);
            }
        }

        public List<string> Perks { get; private set; }

        public bool ShowSurvey
        {
            get => showSurvey;
            private set
            {
                SetProperty(ref showSurvey, value);
            }
        }

        public bool SurveyFinished
        {
            get => surveyFinished;
            set
            {
                SetProperty(ref surveyFinished, value);
                // Reads the property after SetProperty, so setting true always hides the survey,
                // and setting false leaves ShowSurvey unchanged.
                if (SurveyFinished)
                {
                    ShowSurvey = false;
                }
            }
        }

        public ICommand ContinueCommand { get; private set; }

        private void ShowSurveyAfterInstallation()
        {
            ShowSurvey = true;
        }
    }
}
