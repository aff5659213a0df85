using CommonServiceLocator;
using MiraLor.Models;
using OfficeSuite.Settings;
using PDF;
using PDFCommon.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace PDFCommon.Utils
{
    /// <summary>
    /// Static access to the PDF application settings (IApplicationSettings) in the application
    /// settings repository; each read loads them and each write stores one value.
    /// </summary>
    public class SettingsHelper
    {
        public static bool UseLogicalPageNumbers
        {
            get => Read().UseLogicalPageNumbers;
            set => GetApplicationSettingsRepository().Write(settings => settings.UseLogicalPageNumbers = value);
        }

        public static SignatureValidationTime SignaturesValidationTime
        {
            get => Read().SignaturesValidationTime;
            set => GetApplicationSettingsRepository().Write(settings => settings.SignaturesValidationTime = value);
        }

        public static bool VerifySignaturesOnDocumentOpen
        {
            get => Read().VerifySignaturesOnDocumentOpen;
            set => GetApplicationSettingsRepository().Write(settings => settings.VerifySignaturesOnDocumentOpen = value);
        }

        public static bool PerformRevocationChecks
        {
            get => Read().PerformRevocationChecks;
            set => GetApplicationSettingsRepository().Write(settings => settings.PerformRevocationChecks = value);
        }

        public static bool IsThumbnailsViewExpanded
        {
            get => Read().IsThumbnailsViewExpanded;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsThumbnailsViewExpanded = value);
        }

        public static bool IsCommentsViewExpanded
        {
            get => Read().IsCommentsViewExpanded;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsCommentsViewExpanded = value);
        }

        public static bool DontShowFlattenWarning
        {
            get => Read().DontShowFlattenWarning;
            set => GetApplicationSettingsRepository().Write(settings => settings.DontShowFlattenWarning = value);
        }

        /// <summary>
        /// Kept as a JSON array in one string, the form the settings migration writes; a missing
        /// value reads as an empty list.
        /// </summary>
        public static IEnumerable<string> BookmarksUriHistoryList
        {
            get
            {
                string json = Read().BookmarksUriHistoryList;
                return string.IsNullOrEmpty(json) ? Enumerable.Empty<string>() : JsonSerializer.Deserialize<List<string>>(json);
            }
            set => GetApplicationSettingsRepository().Write(settings => settings.BookmarksUriHistoryList = JsonSerializer.Serialize(value ?? Enumerable.Empty<string>()));
        }

        /// <summary>
        /// Kept as a JSON array in one string, the form the settings migration writes; a missing
        /// value reads as an empty list.
        /// </summary>
        public static IEnumerable<TimeStampServer> TimeStampServers
        {
            get
            {
                string json = Read().TimeStampServers;
                return string.IsNullOrEmpty(json) ? Enumerable.Empty<TimeStampServer>() : JsonSerializer.Deserialize<List<TimeStampServer>>(json);
            }
            set => GetApplicationSettingsRepository().Write(settings => settings.TimeStampServers = JsonSerializer.Serialize(value ?? Enumerable.Empty<TimeStampServer>()));
        }

        public static bool IsCompressImagesEnabled
        {
            get => Read().IsCompressImagesEnabled;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsCompressImagesEnabled = value);
        }

        public static int CompressImagesPercentage
        {
            get => Read().CompressImagesPercentage;
            set => GetApplicationSettingsRepository().Write(settings => settings.CompressImagesPercentage = value);
        }

        public static bool IsCompressImagesDpiEnabled
        {
            get => Read().IsCompressImagesDpiEnabled;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsCompressImagesDpiEnabled = value);
        }

        public static int CompressImagesDpi
        {
            get => Read().CompressImagesDpi;
            set => GetApplicationSettingsRepository().Write(settings => settings.CompressImagesDpi = value);
        }

        public static bool UseLastTextEditorSettings
        {
            get => Read().UseLastTextEditorSettings;
            set => GetApplicationSettingsRepository().Write(settings => settings.UseLastTextEditorSettings = value);
        }

        public static double TextSize
        {
            get => Read().TextSize;
            set => GetApplicationSettingsRepository().Write(settings => settings.TextSize = value);
        }

        public static string TextColor
        {
            get => Read().TextColor;
            set => GetApplicationSettingsRepository().Write(settings => settings.TextColor = value);
        }

        public static string FontFamilyName
        {
            get => Read().FontFamilyName;
            set => GetApplicationSettingsRepository().Write(settings => settings.FontFamilyName = value);
        }

        public static string FontStyle
        {
            get => Read().FontStyle;
            set => GetApplicationSettingsRepository().Write(settings => settings.FontStyle = value);
        }

        public static int FontWeight
        {
            get => Read().FontWeight;
            set => GetApplicationSettingsRepository().Write(settings => settings.FontWeight = value);
        }

        public static int FontStretch
        {
            get => Read().FontStretch;
            set => GetApplicationSettingsRepository().Write(settings => settings.FontStretch = value);
        }

        public static string TextAlign
        {
            get => Read().TextAlign;
            set => GetApplicationSettingsRepository().Write(settings => settings.TextAlign = value);
        }

        public static double LineHeight
        {
            get => Read().LineHeight;
            set => GetApplicationSettingsRepository().Write(settings => settings.LineHeight = value);
        }

        public static double BottomMargin
        {
            get => Read().BottomMargin;
            set => GetApplicationSettingsRepository().Write(settings => settings.BottomMargin = value);
        }

        public static double CharSpacing
        {
            get => Read().CharSpacing;
            set => GetApplicationSettingsRepository().Write(settings => settings.CharSpacing = value);
        }

        public static double HorizontalTextScaling
        {
            get => Read().HorizontalTextScaling;
            set => GetApplicationSettingsRepository().Write(settings => settings.HorizontalTextScaling = value);
        }

        public static string LastUsedScanner
        {
            get => Read().LastUsedScanner;
            set => GetApplicationSettingsRepository().Write(settings => settings.LastUsedScanner = value);
        }

        public static bool ScanRecognizeText
        {
            get => Read().ScanRecognizeText;
            set => GetApplicationSettingsRepository().Write(settings => settings.ScanRecognizeText = value);
        }

        public static double PageWidth
        {
            get => Read().PageWidth;
            set => GetApplicationSettingsRepository().Write(settings => settings.PageWidth = value);
        }

        public static double PageHeight
        {
            get => Read().PageHeight;
            set => GetApplicationSettingsRepository().Write(settings => settings.PageHeight = value);
        }

        public static System.Drawing.Printing.PaperKind? Paper
        {
            get => Read().Paper;
            set => GetApplicationSettingsRepository().Write(settings => settings.Paper = value);
        }

        public static bool OnboardingStarted
        {
            get => Read().OnboardingStarted;
            set => GetApplicationSettingsRepository().Write(settings => settings.OnboardingStarted = value);
        }

        public static bool IsLeftPaneCollapsed
        {
            get => Read().IsLeftPaneCollapsed;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsLeftPaneCollapsed = value);
        }

        public static bool IsRightPaneCollapsed
        {
            get => Read().IsRightPaneCollapsed;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsRightPaneCollapsed = value);
        }

        public static bool IsAlignmentGuidesOn
        {
            get => Read().IsAlignmentGuidesOn;
            set => GetApplicationSettingsRepository().Write(settings => settings.IsAlignmentGuidesOn = value);
        }

        /// <summary>
        /// Kept as a JSON array in one string, as BookmarksUriHistoryList; a missing value reads as
        /// an empty list.
        /// </summary>
        public static IEnumerable<string> OCRLanguages
        {
            get
            {
                string json = Read().OCRLanguages;
                return string.IsNullOrEmpty(json) ? Enumerable.Empty<string>() : JsonSerializer.Deserialize<List<string>>(json);
            }
            set => GetApplicationSettingsRepository().Write(settings => settings.OCRLanguages = JsonSerializer.Serialize(value ?? Enumerable.Empty<string>()));
        }

        /// <summary>
        /// Kept as a JSON array in one string, as BookmarksUriHistoryList; a missing value reads as
        /// an empty list.
        /// </summary>
        public static IEnumerable<string> PinnedHomeScreenFeatures
        {
            get
            {
                string json = Read().PinnedHomeScreenFeatures;
                return string.IsNullOrEmpty(json) ? Enumerable.Empty<string>() : JsonSerializer.Deserialize<List<string>>(json);
            }
            set => GetApplicationSettingsRepository().Write(settings => settings.PinnedHomeScreenFeatures = JsonSerializer.Serialize(value ?? Enumerable.Empty<string>()));
        }

        public static int GetSignaturesCount()
        {
            return Read().SignaturesCount;
        }

        /// <summary>
        /// Read and write run as one step, so two signings at once both count.
        /// </summary>
        public static void IncrementSignaturesCount()
        {
            GetApplicationSettingsRepository().ReadWriteAtomic(settings => settings.SignaturesCount++);
        }

        static IApplicationSettings Read()
        {
            return GetApplicationSettingsRepository().Read<IApplicationSettings>();
        }

        static IApplicationSettingsRepository GetApplicationSettingsRepository()
        {
            return ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
        }
    }
}
