using System;
using System.IO;
using Microsoft.Win32;
using MiraLor.AppMode;
using MiraLor.Utils;
using MiraLor.Utils.Products;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Settings;
using OfficeSuite.Tests.AppMode;
using OfficeSuite.Tests.BrivoVia;
using PDFEditor.Apps.Common.Settings;
using PDFEditor.Apps.Common.TagManager.Configurations;
using PDFEditor.Apps.Common.Utils;
using PDFEditorApp.ViewModels;
using QuareFen.BrivoVia.Data;
using QuareFen.Platform;
using QuareFen.Utils;
using QuareFen.Windows;
using Xunit;

namespace OfficeSuite.Tests.PDFEditor
{
    // Which stage of the long-term free user promo (its dialog, banner and notification) a user is offered: only a free
    // user whose personal subscription expired, by the age of the install that the product's registry records.
    [Collection(nameof(AccountServiceInstanceTests))]
    public class LongTermFreeUserPromoTests : IDisposable
    {
        private static readonly string FirstStartupKey;

        static LongTermFreeUserPromoTests()
        {
            // A desktop install (Mono has no package identity to ask the system for).
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            FirstStartupKey = $@"Software\{MsRegistryKeyNameProvider.QuareFen}\{new ProductIdentifier().Identify().RegistryName}";
        }

        public void Dispose() => ClearFirstStartup();

        private static void ClearFirstStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FirstStartupKey))
            {
                key.DeleteValue("FirstStartupDate", false);
            }
        }

        private class RemoteConfig : ILongTermFreeUserPromoConfigProvider
        {
            public LongTermFreeUserPromoConfiguration GetLongTermFreeUserPromoConfig() =>
                new LongTermFreeUserPromoConfiguration(true, 0, 0, 0, null, null, null);
        }

        private class Shown : ILongTermFreeUserPromoSettings
        {
            public DateTime LastDisplayed { get; set; }
            public int ViewsToday { get; set; }
            public int DaysShownCurrentMonth { get; set; }
            public int TotalDaysShown { get; set; }
        }

        private static ApplicationMode FreeAfter(bool wasInTrial, int accounts)
        {
            ApplicationMode mode = ApplicationModeTests.Mode();
            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel
            {
                ExpiredSubscriptions = new[] { new ExpiredSubscription { NumAccounts = accounts, WasInTrialPeriod = wasInTrial } },
            }, true, null);
            return mode;
        }

        private static LongTermFreeUserPromoState StateAfterDays(int days, ApplicationMode mode, ILongTermFreeUserPromoSettings shown)
        {
            ClearFirstStartup();
            var registries = new QuarefenRegistries();
            Assert.True(registries.TryWriteStartupDate(DateTime.UtcNow.AddDays(-days)));
            return new LongTermFreeUserPromoStateProvider(new RemoteConfig(), mode, registries).GetState(shown);
        }

        [Fact]
        public void A_free_user_whose_personal_subscription_expired_is_offered_the_stage_of_the_installs_age()
        {
            ApplicationMode mode = FreeAfter(false, 1);
            Assert.True(mode.IsFree);

            Assert.Equal(LongTermFreeUserPromoState.noPromo, StateAfterDays(100, mode, new Shown()));
            Assert.Equal(LongTermFreeUserPromoState.old, StateAfterDays(200, mode, new Shown()));
            Assert.Equal(LongTermFreeUserPromoState.older, StateAfterDays(300, mode, new Shown()));
            Assert.Equal(LongTermFreeUserPromoState.oldest, StateAfterDays(400, mode, new Shown()));
        }

        [Fact]
        public void No_promo_after_a_trial_or_a_team_subscription_or_once_its_views_are_used_up()
        {
            Assert.Equal(LongTermFreeUserPromoState.noPromo, StateAfterDays(300, FreeAfter(true, 1), new Shown()));
            Assert.Equal(LongTermFreeUserPromoState.noPromo, StateAfterDays(300, FreeAfter(false, 5), new Shown()));

            ApplicationMode mode = FreeAfter(false, 1);
            Assert.Equal(LongTermFreeUserPromoState.noPromo, StateAfterDays(300, mode, new Shown { TotalDaysShown = 200 }));
            Assert.Equal(LongTermFreeUserPromoState.noPromo,
                StateAfterDays(300, mode, new Shown { LastDisplayed = DateTime.UtcNow, ViewsToday = 2 }));
            Assert.Equal(LongTermFreeUserPromoState.older,
                StateAfterDays(300, mode, new Shown { LastDisplayed = DateTime.UtcNow, ViewsToday = 1 }));
        }

        [Fact]
        public void Closing_the_promo_dialog_counts_its_views_of_the_day_and_its_days_until_the_days_views_are_used_up()
        {
            string folder = Path.Combine(Path.GetTempPath(), "officesuite-ltf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using var repository = new SharedSettingsRepository(Path.Combine(folder, "shared.db"), null);
                repository.Write((ILongTermFreeUserPromoSettings settings) =>
                {
                    settings.LastDisplayed = DateTime.UtcNow.AddMonths(-1);
                    settings.DaysShownCurrentMonth = 3;
                    settings.TotalDaysShown = 3;
                });
                var dialog = new LongTermFreeUserPromoDialogViewModel(repository, null);

                dialog.OnDialogClosed();
                ILongTermFreeUserPromoSettings shown = repository.Read<ILongTermFreeUserPromoSettings>();
                Assert.Equal((1, 1, 4), (shown.ViewsToday, shown.DaysShownCurrentMonth, shown.TotalDaysShown));
                Assert.Equal(LongTermFreeUserPromoState.older, StateAfterDays(300, FreeAfter(false, 1), shown));

                dialog.OnDialogClosed();
                shown = repository.Read<ILongTermFreeUserPromoSettings>();
                Assert.Equal((2, 1, 4), (shown.ViewsToday, shown.DaysShownCurrentMonth, shown.TotalDaysShown));
                Assert.Equal(LongTermFreeUserPromoState.noPromo, StateAfterDays(300, FreeAfter(false, 1), shown));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
