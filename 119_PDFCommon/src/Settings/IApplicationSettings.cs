using QuareFen.Configuration.LocalStorageSettings;
using PDF;
using System.ComponentModel;
using System.Drawing.Printing;

namespace PDFCommon.Settings
{
    /// <summary>
    /// Stored user settings; the attribute names the generated repository extension methods, so
    /// renaming it changes their names.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("PdfApplicationSettings")]
    internal interface IApplicationSettings : ISettings
    {
        [DefaultValue(true)]
        bool UseLogicalPageNumbers { get; set; }

        [DefaultValue(true)]
        bool VerifySignaturesOnDocumentOpen { get; set; }

        [DefaultValue(true)]
        bool PerformRevocationChecks { get; set; }

        /// <summary>
        /// Panel state is stored so it is the same after a restart.
        /// </summary>
        [DefaultValue(true)]
        bool IsThumbnailsViewExpanded { get; set; }

        [DefaultValue(true)]
        bool IsCommentsViewExpanded { get; set; }

        /// <summary>
        /// No DefaultValue, so the enum's default value applies.
        /// </summary>
        SignatureValidationTime SignaturesValidationTime { get; set; }

        /// <summary>
        /// The web link history list is stored in this single string.
        /// </summary>
        string BookmarksUriHistoryList { get; set; }

        string TimeStampServers { get; set; }

        string LastUsedScanner { get; set; }

        /// <summary>
        /// Do not show flatten warning.
        /// </summary>
        bool DontShowFlattenWarning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use the last used text editor settings.
        /// </summary>
        /// <value>
        ///   <c>true</c> if to use the last used settings and make new annotations with those settings; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        bool UseLastTextEditorSettings { get; set; }

        /// <summary>
        /// Gets or sets the text size in points.
        /// </summary>
        /// <value>
        /// The size of the text.
        /// </value>
        [DefaultValue(10D)]
        double TextSize { get; set; }

        /// <summary>
        /// Gets or sets the color of the text as a hex string (HTML style).
        /// </summary>
        /// <value>
        /// The color of the text.
        /// </value>
        [DefaultValue("#000000")]
        string TextColor { get; set; }

        /// <summary>
        /// Gets or sets the name of the font family (example: Arial/Verdana).
        /// </summary>
        /// <value>
        /// The name of the font family.
        /// </value>
        [DefaultValue("Arial")]
        string FontFamilyName { get; set; }

        /// <summary>
        /// Gets or sets the style of the font (normal/bold/italic...).
        /// </summary>
        /// <value>
        /// The style of the font.
        /// </value>
        [DefaultValue("Normal")]
        string FontStyle { get; set; }

        /// <summary>
        /// Gets or sets the font wehight (normal/bold/extra bold...).
        /// </summary>
        /// <value>
        /// The font wehight.
        /// </value>
        [DefaultValue(400)]
        int FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the font stretch.
        /// </summary>
        /// <value>
        /// The font stretch (all of the font metrics as a single unit).
        /// </value>
        [DefaultValue(5)]
        int FontStretch { get; set; }

        /// <summary>
        /// Gets or sets the text align.
        /// </summary>
        /// <value>
        /// The text align.
        /// </value>
        [DefaultValue("Left")]
        string TextAlign { get; set; }

        /// <summary>
        /// Gets or sets the line height.
        /// </summary>
        /// <value>
        /// The height of the line (spacing between the lines).
        /// </value>
        [DefaultValue(1.2)]
        double LineHeight { get; set; }

        double BottomMargin { get; set; }

        /// <summary>
        /// Gets or sets the char spacing.
        /// </summary>
        /// <value>
        /// The character spacing (between the characters).
        /// </value>
        double CharSpacing { get; set; }

        /// <summary>
        /// Gets or sets the horizontal text scaling.
        /// </summary>
        /// <value>
        /// The horizontal text scaling in percentage.
        /// </value>
        [DefaultValue(100)]
        double HorizontalTextScaling { get; set; }

        int SignaturesCount { get; set; }

        string ConvertLanguages { get; set; }

        string OCRLanguages { get; set; }

        /// <summary>
        /// Image compression starts enabled at 30 percent.
        /// </summary>
        [DefaultValue(true)]
        bool IsCompressImagesEnabled { get; set; }

        [DefaultValue(30)]
        int CompressImagesPercentage { get; set; }

        /// <summary>
        /// DPI limiting is off unless enabled; 4 is a stored setting value, not a DPI number.
        /// </summary>
        bool IsCompressImagesDpiEnabled { get; set; }

        [DefaultValue(4)]
        int CompressImagesDpi { get; set; }

        [DefaultValue(true)]
        bool ScanRecognizeText { get; set; }

        /// <summary>
        /// No default, so both start at 0 until set.
        /// </summary>
        double PageWidth { get; set; }
        double PageHeight { get; set; }

        /// <summary>
        /// Null means no paper size has been chosen.
        /// </summary>
        PaperKind? Paper { get; set; }
        string PinnedHomeScreenFeatures { get; set; }
        bool OnboardingStarted { get; set; }
        bool IsLeftPaneCollapsed { get; set; }
        bool IsRightPaneCollapsed { get; set; }
        bool IsAlignmentGuidesOn { get; set; }
    }
}
