using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Xunit;

namespace OfficeSuite.Tests.DialogFramework
{
    public class TrialWithoutCardTests
    {
        [Fact]
        public void TheEndedTrialsReminderClosesAndOpensGoPremiumWithWhatShowedIt()
        {
            var upgrader = new Upgrader();
            var reminder = new TrialWithoutCardReminderViewModel(upgrader, new MSGA4AnalyticsImpl(null, null, false));
            int closed = 0;
            reminder.RequestClose += result => closed++;
            var userFlowData = new GA4UserFlowData("No CC trial end", TriggeredBySource.banderol);

            reminder.OnDialogOpened(new TrialWithoutCardReminderDialogParameters(userFlowData, TriggeredBySource.banderol));

            Assert.Equal(0, reminder.TrialDaysLeft);
            Assert.Equal("upgrade_after_trial_no_cc", userFlowData.Flow);
            Assert.Equal(4, reminder.PremiumFeatures.Count());
            Assert.Empty(upgrader.Triggers);

            reminder.UpgradeCommand.Execute(null);

            Assert.Equal(1, closed);
            Assert.Equal(new object[] { TriggeredBySource.banderol }, upgrader.Triggers);
        }

        [Fact]
        public void ARemindersFlowDuringTheTrialIsTheUpgradeDuringTheTrialAndSkipOnlyCloses()
        {
            var upgrader = new Upgrader();
            var reminder = new TrialWithoutCardReminderViewModel(upgrader, new MSGA4AnalyticsImpl(null, null, false));
            int closed = 0;
            reminder.RequestClose += result => closed++;
            var userFlowData = GA4UserFlowData.GetEmpty();

            reminder.OnDialogOpened(new TrialWithoutCardReminderDialogParameters(userFlowData, TriggeredBySource.not_set, trialDaysLeft: 2));
            reminder.SkipCommand.Execute(null);

            Assert.Equal("2 day No CC trial end", userFlowData.HintType);
            Assert.Equal("upgrade_during_trial_no_cc", userFlowData.Flow);
            Assert.Equal(1, closed);
            Assert.Empty(upgrader.Triggers);
        }

        private sealed class Upgrader : IUpgrader
        {
            public Upgrader()
            {
                GoPremiumCommand = new DelegateCommand<object>(Triggers.Add);
            }

            public List<object> Triggers { get; } = new List<object>();
            public ICommand GoPremiumCommand { get; }
            public Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData, CartRedirectParams cartRedirectParams) => Task.CompletedTask;
            public Task Extend(string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;
            public Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData) => Task.CompletedTask;
            public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;
        }
    }
}
