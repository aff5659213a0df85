/*
 * Shows a dialog that compares a basic plan with a budget tier and an expensive tier, each tier
 * holding a top plan and a paired bottom plan in the other billing period. OnDialogOpened takes
 * the plans from PlansParameters, decides which period goes on top, and then selects the expensive
 * top plan. Selecting a plan, through SelectPlanCommand or the SelectedPlan setter, finds that
 * plan's paired bottom plan and refreshes the button caption. IsBusy gates UpgradeCommand and
 * switches the caption to a wait text. The protected helpers build plan info objects, collect
 * store in-app ids and send analytics events.
 */
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.TagManager.Data.Xml;
using Prism.Commands;
using SynchronizerApp.Dialogs.DialogParameters;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class PlansViewModel : DialogAware
    {
        protected const string ScreenName = "Multiple Plans";
        protected readonly IApplicationMode appMode;
        /// <summary>
        /// Trial availability source; its IsTrialAvailable flag is sent with both analytics events
        /// below.
        /// </summary>
        protected readonly ITrialAvailability ir;

        protected DelegateCommand<EventToCommandArgs> selectPlanCommand;
        protected DelegateCommand<TelreZoPlanInfo> upgradeCommand;

        protected readonly IGA4Analytics ga4Analytics;

        private TelreZoPlanInfo selectedPlan = null;
        private bool isBusy = false;
        private bool hasLoadedPlans = false;

        /// <summary>
        /// OnDialogOpened decides which billing period fills each top and bottom slot, and the
        /// SelectedPlan setter matches against the top plans' InApp ids to find the paired bottom
        /// plan.
        /// </summary>
        private TelreZoPlanInfo topBudgetInfo;
        private TelreZoPlanInfo basicInfo;
        private TelreZoPlanInfo bottomBudgetInfo;
        private TelreZoPlanInfo topExpensiveInfo;
        private TelreZoPlanInfo bottomExpensiveInfo;
        private TelreZoPlanInfo selectedBottomInfo;

        public PlansViewModel(IApplicationMode appMode, IGA4Analytics ga4Analytics, ITrialAvailability trialAvailability)
        {
            selectPlanCommand = new DelegateCommand<EventToCommandArgs>(SelectPlan);
            // CanExecute is false while IsBusy is true; ObservesProperty makes the command
            // re-query CanExecute whenever IsBusy changes, so upgrading is blocked during a
            // purchase.
            upgradeCommand = new DelegateCommand<TelreZoPlanInfo>(Upgrade, plan => !IsBusy)
                .ObservesProperty(() => IsBusy);

            this.appMode = appMode;
            this.ga4Analytics = ga4Analytics;
            this.ir = trialAvailability;
        }

        public TelreZoPlanInfo SelectedPlan
        {
            get => selectedPlan;
            set
            {
                // SelectedBottomInfo is cleared first, so a plan that matches neither top plan
                // ends with no bottom info. Matching is by InApp id and the budget tier is checked
                // first: choosing the budget top plan pairs it with BottomBudgetInfo, and choosing
                // the expensive top plan pairs it with BottomExpensiveInfo.
                SetProperty(ref selectedPlan, value);
                SelectedBottomInfo = null;
                if (SelectedPlan != null)
                {
                    if (BottomBudgetInfo != null && SelectedPlan.InApp == TopBudgetInfo.InApp)
                    {
                        SelectedBottomInfo = BottomBudgetInfo;
                    }
                    else if (BottomExpensiveInfo != null && SelectedPlan.InApp == TopExpensiveInfo.InApp)
                    {
                        SelectedBottomInfo = BottomExpensiveInfo;
                    }
                }

                // The caption depends on SelectedPlan.IsTrial, so it is re-raised on every
                // selection.
                RaisePropertyChanged(nameof(UpgradeMessage));
            }
        }

        public TelreZoPlanInfo SelectedBottomInfo
        {
            get => selectedBottomInfo;
            private set => SetProperty(ref selectedBottomInfo, value);
        }

        public bool HasLoadedPlans
        {
            get => hasLoadedPlans;
            protected set => SetProperty(ref hasLoadedPlans, value);
        }

        public ICommand SelectPlanCommand => selectPlanCommand;
        public ICommand UpgradeCommand => upgradeCommand;

        public TelreZoPlanInfo BasicInfo
        {
            get => basicInfo;
            private set => SetProperty(ref basicInfo, value);
        }
        public TelreZoPlanInfo TopBudgetInfo
        {
            get => topBudgetInfo;
            private set => SetProperty(ref topBudgetInfo, value);
        }
        public TelreZoPlanInfo BottomBudgetInfo
        {
            get => bottomBudgetInfo;
            private set => SetProperty(ref bottomBudgetInfo, value);
        }
        public TelreZoPlanInfo TopExpensiveInfo
        {
            get => topExpensiveInfo;
            private set => SetProperty(ref topExpensiveInfo, value);
        }
        public TelreZoPlanInfo BottomExpensiveInfo
        {
            get => bottomExpensiveInfo;
            private set => SetProperty(ref bottomExpensiveInfo, value);
        }

        /// <summary>
        /// An upload limit of -1 marks an unlimited size. A null plan makes its null-conditional
        /// comparison false, so this is true only when all three plans exist and each has -1.
        /// </summary>
        public bool AllPlansUnlimited => BasicInfo?.UploadFileSizeLimit == -1L
            && TopBudgetInfo?.UploadFileSizeLimit == -1L
            && TopExpensiveInfo?.UploadFileSizeLimit == -1L;

        public bool IsBusy
        {
            get => isBusy;
            protected set
            {
                SetProperty(ref isBusy, value);
                RaisePropertyChanged(nameof(UpgradeMessage));
            }
        }

        /// <summary>
        /// Example: while busy it shows the wait text; when idle and the selected plan is a trial
        /// it shows the start-trial text; when idle with a non-trial or no selected plan it shows
        /// the buy-now text.
        /// </summary>
        public string UpgradeMessage => IsBusy
            ? QuareFen.Localization.Resources.SharedStrings.PleaseWaitButtonText
            : (SelectedPlan?.IsTrial ?? false
                ? QuareFen.Localization.Resources.SharedStrings.StartTrialButton
                : QuareFen.Localization.Resources.SharedStrings.MultiplePlansBuyNowButton);

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Parameters of any other type are ignored, and HasLoadedPlans stays false.
            if (parameters is PlansParameters plansParameters)
            {
                BasicInfo = plansParameters.Basic;

                // Example: if BudgetMonthly.IsTrial is true, monthly goes on top and yearly below;
                // if it is false or BudgetMonthly is null, yearly goes on top and monthly below.
                // The expensive tier follows the same rule.
                var isBudgetMonthlyTrial = plansParameters.BudgetMonthly?.IsTrial == true;
                TopBudgetInfo = isBudgetMonthlyTrial
                    ? plansParameters.BudgetMonthly
                    : plansParameters.BudgetYearly;
                BottomBudgetInfo = isBudgetMonthlyTrial
                    ? plansParameters.BudgetYearly
                    : plansParameters.BudgetMonthly;

                var isExpensiveMonthlyTrial = plansParameters.ExpensiveMonthly?.IsTrial == true;
                TopExpensiveInfo = isExpensiveMonthlyTrial
                    ? plansParameters.ExpensiveMonthly
                    : plansParameters.ExpensiveYearly;
                BottomExpensiveInfo = isExpensiveMonthlyTrial
                    ? plansParameters.ExpensiveYearly
                    : plansParameters.ExpensiveMonthly;

                // Assigned after all four tier plans, because the SelectedPlan setter reads them
                // to pick SelectedBottomInfo; the expensive top plan starts selected.
                SelectedPlan = TopExpensiveInfo;
                HasLoadedPlans = true;
                RaisePropertyChanged(nameof(UpgradeMessage));
            }
        }

        /// <summary>
        /// Virtual with an empty body here; UpgradeCommand calls it with the plan passed as the
        /// command parameter.
        /// </summary>
        protected virtual void Upgrade(TelreZoPlanInfo plan)
        {
        }

        protected IEnumerable<string> CollectInApps(PlanInfo budgetPlan, PlanInfo expensivePlan)
        {
            // The HashSet drops duplicate ids, for example when both tiers share a yearly id.
            // Yearly ids are added unconditionally, while monthly ids are added only when they are
            // not blank. The order of the returned ids is not defined.
            var result = new HashSet<string>
            {
                budgetPlan.YearlyInApp,
                expensivePlan.YearlyInApp,
            };

            if (!string.IsNullOrWhiteSpace(budgetPlan.MonthlyInApp))
            {
                result.Add(budgetPlan.MonthlyInApp);
            }

            if (!string.IsNullOrWhiteSpace(expensivePlan.MonthlyInApp))
            {
                result.Add(expensivePlan.MonthlyInApp);
            }

            return result;
        }

        protected TelreZoPlanInfo CreateTelreZoPlanInfo(
            TelreZoPlan id,
            FeaturesResult featuresResult,
            string formattedPrice,
            string restoreFilesFormat,
            string inApp,
            bool isBestValue,
            bool isTrial,
            double price)
        {
            // The whole-day count is passed as argument {0} of restoreFilesFormat.
            var daysKeptInBin = GetDaysKeptInBin(featuresResult.BinPurgePeriod);
            var restoreFilesText = string.Format(restoreFilesFormat, daysKeptInBin);

            // True when this plan's storage tier is above the storage tier of the current purchase
            // in appMode.
            var isStorageUnlimited = featuresResult.StorageTier > appMode.Purchase.StorageTier;

            return new TelreZoPlanInfo(
                id,
                inApp,
                formattedPrice,
                featuresResult.StorageTitle,
                restoreFilesText,
                featuresResult.StorageSize,
                featuresResult.StorageTier,
                isStorageUnlimited,
                featuresResult.UploadFileSizeLimit,
                isBestValue,
                isTrial,
                price);
        }

        /// <summary>
        /// Converts milliseconds to days and truncates the fraction. For example, 2,592,000,000 ms
        /// gives 30, and 129,600,000 ms (1.5 days) gives 1.
        /// </summary>
        protected int GetDaysKeptInBin(long binPurgePeriod) => (int)TimeSpan.FromMilliseconds(binPurgePeriod).TotalDays;

        /// <summary>
        /// Builds the Basic plan with empty price text, a price of 0, and neither best-value nor
        /// trial set. The Basic feature string serves as the restore-files format.
        /// </summary>
        protected TelreZoPlanInfo CreateDefaultPlan(FeaturesResult basicFeatures, string inApp) =>
            CreateTelreZoPlanInfo(
                TelreZoPlan.Basic,
                basicFeatures,
                string.Empty,
                Synchronizer.Localization.Resources.DriveStrings.OSS_Basic5_Feature2,
                inApp,
                false,
                false,
                0);

        /// <summary>
        /// Sends the shown event with this dialog's screen name and the current trial availability.
        /// </summary>
        protected void TrackPremiumShownStep1(GA4UserFlowData userFlowData)
        {
            ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, ir.IsTrialAvailable);
        }

        protected void TrackPremiumClicked(GA4UserFlowData userFlowData)
        {
            ga4Analytics.TrackPremiumClicked(userFlowData, ir.IsTrialAvailable);
        }

        private void SelectPlan(EventToCommandArgs args)
        {
            // CommandParameter must be a TelreZoPlanInfo or null; any other type throws
            // InvalidCastException. Re-selecting the current plan is skipped, which avoids
            // recomputing the bottom plan and raising the notifications again.
            var plan = (TelreZoPlanInfo)args.CommandParameter;
            if (plan != SelectedPlan)
            {
                SelectedPlan = plan;
            }
        }
    }
}
