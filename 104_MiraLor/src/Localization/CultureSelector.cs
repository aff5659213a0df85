/*
 * Decides the UI culture at startup and returns its name. Select first lets a language chosen by
 * the installer, read through QuarefenRegistries, replace the stored choice in the
 * IUILanguageStore. It then reads the store: a specific language becomes the resource provider's
 * culture, while the system-language entry keeps the thread's current UI culture. Either way, the
 * text direction of the resulting culture is published as the application-wide FlowDirection
 * resource.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Wpf;
using QuareFen.Localization.Resources;
using OfficeSuite.Localization;
using MiraLor.Utils;

namespace MiraLor.Localization;

public class CultureSelector
{
    private readonly IUILanguageStore _languageStore;
    private readonly UILanguageDefinitions languageDefinitions;
    private readonly QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider appResourcesProvider;
    private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
    private readonly ITelemetry telemetry;
    private readonly QuarefenRegistries registries;

    public CultureSelector(
        IUILanguageStore languageStore,
        UILanguageDefinitions languageDefinitions,
        QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider appResourcesProvider,
        QuareFen.Core.Contracts.Interfaces.ILogger logger,
        ITelemetry telemetry)
    {
        _languageStore = languageStore;
        this.languageDefinitions = languageDefinitions;
        this.appResourcesProvider = appResourcesProvider;
        this.logger = logger;
        this.telemetry = telemetry;
        this.registries = new QuarefenRegistries();
    }

    public string Select()
    {

        // Must run before GetLanguage, so that an installer-chosen language written to the store
        // is the one read below.
        ManageInstallerLanguage();

        var displayLanguageDetails = _languageStore.GetLanguage();
        string culture;
        // Default for the flow-direction check; it is replaced only when the stored code builds a
        // valid CultureInfo.
        var cultureInfo = Thread.CurrentThread.CurrentUICulture;

        // Case-insensitive match against the system-language entry's code; any other stored
        // language is applied explicitly.
        if (!string.Equals(displayLanguageDetails.LangCode, languageDefinitions.SystemLanguage.LangCode, StringComparison.InvariantCultureIgnoreCase))
        {
            culture = displayLanguageDetails.LangCode;

            try
            {
                // The constructor throws CultureNotFoundException for a code the platform does not
                // know; cultureInfo then keeps the thread culture and the resource provider is
                // left unchanged.
                cultureInfo = new CultureInfo(culture);
                appResourcesProvider.CultureInfo = cultureInfo;
            }
            catch (Exception ex)
            {
                // The application culture will set be the current windows culture
                logger.LogError($"Failed to set culture to {displayLanguageDetails.LangCode}", ex);
                telemetry.SendException(ex, false);
            }
        }
        else
        {

            culture = Thread.CurrentThread.CurrentUICulture.Name;
        }

        // For example, he-IL or ar-EG gives RightToLeft and de-DE gives LeftToRight;
        // Application.Current must exist here.
        Application.Current.Resources["FlowDirection"] = cultureInfo.TextInfo.IsRightToLeft
            ? FlowDirection.RightToLeft
            : FlowDirection.LeftToRight;

        return culture;
    }

    private void ManageInstallerLanguage()
    {
        UseInstallerLanguageIfNeeded();
        // Called after the check whatever it found, including when no installer language was read.
        registries.TryWriteDoNotUseInstallerLanguage();
    }

    private void UseInstallerLanguageIfNeeded()
    {
        if (!registries.ShouldUseInstallerLanguage())
            return;

        if (registries.TryReadInstallerLanguage(out var installerLanguage))
        {
            // Prefix match in list order: an installer value of pt matches pt-BR because it is
            // listed before pt-PT, and zh matches zh-CN; no match leaves the stored language
            // untouched.
            var foundLanguage = languageDefinitions.AllLanguages.FirstOrDefault(l =>
                l.LangCode.StartsWith(installerLanguage, StringComparison.InvariantCultureIgnoreCase));
            if (foundLanguage != null)
                _languageStore.SetLanguage(foundLanguage);
        }
    }

    private bool ShouldDefaultToEnglish(string fullCulture)
    {
        var countriesToDefaultToEnglish = new HashSet<string> { "zh-TW" };

        if(countriesToDefaultToEnglish.Any(c=>c.Equals(fullCulture, StringComparison.InvariantCultureIgnoreCase)))
        {
            return true;
        }

        return false;
    }

    private bool IsJiraTaskValid(LString item)
    {
        // pattern of jira task must be something like PROJ-1111
        string patternJiraTask = @"[a-zA-Z]+-\d+";
        return string.Equals(item.JiraTask, "None", StringComparison.OrdinalIgnoreCase) ||
               (!string.IsNullOrWhiteSpace(item.JiraTask) && Regex.IsMatch(item.JiraTask, patternJiraTask));
    }
}
