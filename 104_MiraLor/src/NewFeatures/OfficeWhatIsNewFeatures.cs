/*
 * Builds the address of the Office what's-new web page: the FormatUrl override fills the five-slot
 * template with the pages root, ModuleName, version, language and the current application theme,
 * written in lowercase.
 */
using MiraLor.TagManager.Providers.AppLinks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Themes;
using System;

namespace MiraLor.NewFeatures;

/// <summary>
/// Base class for Office applications
/// </summary>
public abstract class OfficeWhatIsNewFeatures: WhatIsNewFeatures
{
    /// <summary>
    /// Slot {1} takes ModuleName, and slot {4} takes the theme enum's name in lowercase.
    /// </summary>
    private const string UrlTemplateFormatValue =
        "{0}/windows/whatsnew/{1}/?version={2}&lang={3}&theme={4}";

    /// <summary>
    /// FormatUrl here never uses this template; it is only exposed through
    /// HaveWhatIsNewUrlTemplateFormat.
    /// </summary>
    private const string HaveWhatIsNewUrlTemplateFormatValue =
        "{0}/windows/whatsnew/{1}/?version={2}&lang={3}&haveNewVersion=1";

    private readonly IApplicationThemesManager themesManager;

    protected OfficeWhatIsNewFeatures(IApplicationThemesManager themesManager,
        IAppLinksConfigProvider appLinksProvider, IQuareFenWebUrls webUrls)
        : base(appLinksProvider, webUrls)
    {
        this.themesManager = themesManager;
    }

    protected override string UrlTemplateFormat => UrlTemplateFormatValue;

    protected override string HaveWhatIsNewUrlTemplateFormat => HaveWhatIsNewUrlTemplateFormatValue;

    protected override string FormatUrl(string webPagesUrl, string version, string language)
    {
        // Read on each call, so the address follows the theme active at that moment rather than
        // the theme at construction.
        var theme = themesManager.ApplicationTheme.ToString().ToLower();

        return string.Format(UrlTemplateFormat,
            webPagesUrl, // {0}
            ModuleName, // {1}
            version, // {2}
            language, // {3}
            theme); // {4}
    }
}
