using System;
using System.IO;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.OneStep.Error;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Settings;
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Controls.Themes;
using QuareFen.Wpf.Themes;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    /// <summary>
    /// The dialog service's hand-over to a wizard of the suite, the wizard's steps, and the theme choice.
    /// </summary>
    public class DialogFrameworkTests
    {
        [Fact]
        public void DialogServiceHandsTheParametersToTheViewModelAndTheResultItClosedWithToTheCaller()
        {
            var service = new HeadlessDialogService();
            var wizard = new TestWizard();
            var parameters = new FirstStepParameters("Error");
            IDialogResult handedBack = new OneStepDialogResult(false);
            int callbacks = 0;

            service.Show(wizard, parameters, result => { handedBack = result; callbacks++; });

            var error = Assert.IsType<ErrorViewModel>(wizard.CurrentStep);
            Assert.Equal(0, service.ViewsClosed);

            error.CloseCommand.Execute(null);

            Assert.Equal(1, service.ViewsClosed);
            Assert.Equal(1, callbacks);
            Assert.Null(handedBack);
            Assert.True(wizard.Closed);

            var second = new TestWizard();
            var result = new OneStepDialogResult(true);
            service.Show(second, parameters, closedWith => handedBack = closedWith);
            second.Finish(result);

            Assert.Same(result, handedBack);
        }

        [Fact]
        public void LicenceAgreementTellsItsCallerWhetherTheTermsWereAccepted()
        {
            var service = new HeadlessDialogService();
            var agreement = new EulaDialogViewModel();
            IDialogResult closedWith = null;

            service.Show(agreement, new EulaDialogParameters(true), result => closedWith = result);

            Assert.True(agreement.IsUpdate);
            agreement.AcceptCommand.Execute(null);
            Assert.True(Assert.IsType<EulaDialogResult>(closedWith).IsEulaAccepted);

            var declined = new EulaDialogViewModel();
            service.Show(declined, new EulaDialogParameters(false), result => closedWith = result);
            Assert.False(declined.IsUpdate);
            declined.DeclineCommand.Execute(null);
            Assert.False(Assert.IsType<EulaDialogResult>(closedWith).IsEulaAccepted);
            Assert.Equal(2, service.ViewsClosed);
        }

        [Fact]
        public void WizardHandsEachStepTheArgumentsOfTheStepBeforeAndGoesBackWithout()
        {
            var wizard = new TestWizard();
            wizard.Start("Start");
            var start = Assert.IsType<RecordingStep>(wizard.CurrentStep);
            var arguments = new PlanArguments();

            wizard.GoToState("Second", arguments);

            var second = Assert.IsType<RecordingStep>(wizard.CurrentStep);
            Assert.Equal("Start", second.NavigatedFrom);
            Assert.Same(arguments, second.Arguments);
            Assert.Equal(1, start.NavigatedAway);

            wizard.GoBackCommand.Execute(null);

            Assert.Same(start, wizard.CurrentStep);
            Assert.Equal("Second", start.NavigatedFrom);
            Assert.Null(start.Arguments);

            IDialogResult closedWith = new OneStepDialogResult(false);
            bool closed = false;
            wizard.RequestClose += result => { closed = true; closedWith = result; };
            wizard.GoToState(GoPremiumWizardViewModel.Steps.Finish.ToString());

            Assert.True(closed);
            Assert.Null(closedWith);
            Assert.Same(start, wizard.CurrentStep);
        }

        [Fact]
        public void ThemeChosenInTheSelectorIsAppliedAndKeptInTheSharedSettings()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-themes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "shared.db");
                var support = new MultipleThemesSupport();
                using (var repository = new SharedSettingsRepository(file, null))
                {
                    var settings = new ThemesSettings(new ApplicationThemeStorage(repository), support);
                    ApplicationThemeManager.Initialize(settings, null, false, null);
                    using var selector = new ApplicationThemeSelector(new ApplicationThemesManagerWrapper(), settings, support);
                    Assert.Equal(UserPreferenceThemeMode.Light, selector.SelectedTheme);

                    ApplicationThemeAppliedEventArgs applied = null;
                    DocumentThemeAppliedEventArgs documentApplied = null;
                    EventHandler<ApplicationThemeAppliedEventArgs> onApplied = (sender, e) => applied = e;
                    EventHandler<DocumentThemeAppliedEventArgs> onDocumentApplied = (sender, e) => documentApplied = e;
                    ApplicationThemeManager.ApplicationThemeApplied += onApplied;
                    ApplicationThemeManager.DocumentThemeApplied += onDocumentApplied;
                    try
                    {
                        selector.SelectedTheme = UserPreferenceThemeMode.Dark;
                    }
                    finally
                    {
                        ApplicationThemeManager.ApplicationThemeApplied -= onApplied;
                        ApplicationThemeManager.DocumentThemeApplied -= onDocumentApplied;
                    }

                    // The window's analytics report the user's choice and what made the change (they skip the startup's).
                    Assert.Equal(ThemeChangeTrigger.ApplicationSettings, applied.ThemeChangeSource);
                    Assert.Equal(UserPreferenceThemeMode.Dark, applied.UserPreferenceThemeMode);
                    Assert.Equal(DocumentThemeChangeTrigger.Application_Theme_Change, documentApplied.ThemeChangeSource);
                    Assert.Equal(ApplicationTheme.Dark, documentApplied.ApplicationTheme);
                    Assert.Equal(ApplicationTheme.Dark, ApplicationThemeManager.ApplicationTheme);
                    Assert.True(selector.IsDocumentThemeAvailable);
                }

                using (var reopened = new SharedSettingsRepository(file, null))
                {
                    Assert.Equal(UserPreferenceThemeMode.Dark, new ApplicationThemeStorage(reopened).UserPreferenceTheme);
                }
            }
            finally
            {
                ApplicationThemeManager.ChangeApplicationTheme(ApplicationTheme.Light);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A dialog service whose views are headless: a view closes when the view model asks and lets it.
        /// </summary>
        private sealed class HeadlessDialogService : DialogServiceBase
        {
            public int ViewsClosed { get; private set; }

            public void Show(object viewModel, IDialogParameters parameters, Action<IDialogResult> closedCallback)
            {
                DialogHandOver handOver = null;
                handOver = Open(viewModel, parameters, closedCallback, () =>
                {
                    if (handOver.CanClose())
                    {
                        ViewsClosed++;
                        handOver.Closed();
                    }
                });
            }
        }

        private sealed class FirstStepParameters : IDialogParameters
        {
            public FirstStepParameters(string stepId)
            {
                StepId = stepId;
            }

            public string StepId { get; }
        }

        private sealed class PlanArguments : ITransitionArguments
        {
        }

        private sealed class TestWizard : WizardViewModel
        {
            public bool Closed { get; private set; }

            public void Start(string stepId) => InitializeFirstStep(stepId);

            public override void OnDialogOpened(IDialogParameters parameters)
            {
                InitializeFirstStep(((FirstStepParameters)parameters).StepId);
            }

            public override void OnDialogClosed()
            {
                Closed = true;
            }

            protected override IWizardStep CreateStepViewModel(string stepId)
            {
                return stepId == "Error" ? new ErrorViewModel(this, null) : new RecordingStep(this, stepId);
            }
        }

        private sealed class RecordingStep : WizardStepViewModel
        {
            private readonly string id;

            public RecordingStep(IStepTransition stepTransition, string id)
                : base(stepTransition, id == "Second" ? "Start" : null)
            {
                this.id = id;
            }

            public override string Id => id;

            public string NavigatedFrom { get; private set; }

            public ITransitionArguments Arguments { get; private set; }

            public int NavigatedAway { get; private set; }

            public override void OnNavigatedFrom() => NavigatedAway++;

            public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
            {
                NavigatedFrom = navigateFrom;
                Arguments = transitionArguments;
            }
        }
    }
}
