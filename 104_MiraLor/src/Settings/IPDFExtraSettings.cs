/*
 * PDF Extra settings that extend the PDF settings. They add page size, paper kind, pinned
 * home-screen features, pane collapse flags, an onboarding flag, a remaining fallback count, and
 * nested win-back and rate-us settings.
 */
using QuareFen.Configuration;
using System.ComponentModel;
using System.Drawing.Printing;

namespace MiraLor.Settings
{
    public interface IPDFExtraSettings : IPDFSettings
    {
        double PageWidth { get; set; }

        double PageHeight { get; set; }

        /// <summary>
        /// The default is null, so no paper kind is chosen until one is set.
        /// </summary>
        [DefaultValue(null)]
        PaperKind? Paper { get; set; }

        IItemCollection<string> PinnedHomeScreenFeatures { get; }

        IOldPdfExtraWinBackSettings WinBackSettings { get; set; }

        [DefaultValue(false)]
        bool OnboardingStarted { get; set; }

        [DefaultValue(false)]
        bool IsLeftPaneCollapsed { get; set; }

        [DefaultValue(false)]
        bool IsRightPaneCollapsed { get; set; }

        int RemainingOneOffFallbacks { get; set; }

        IOldPdfExtraRateUsSettings RateUsSettings { get; set; }
    }
}
