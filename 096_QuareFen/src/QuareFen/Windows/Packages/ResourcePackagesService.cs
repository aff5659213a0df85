using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using Windows.Globalization;

namespace QuareFen.Windows.Packages;

/// <summary>
/// Provides an implementation for managing Resource Packages.
/// </summary>
public abstract class ResourcePackagesService : IResourcePackagesService
{
    protected readonly IAppInfoProvider appInfoProvider;
    protected readonly ILogger logger;
    protected readonly ITelemetry telemetry;

    /// <inheritdoc/>
    public event EventHandler CloseAppRequestedBySystem;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourcePackagesService"/> class.
    /// </summary>
    /// <param name="appInfoProvider">The app info provider.</param>
    /// <param name="logger">The logger used for the current application.</param>
    /// <param name="telemetry">The telemetry service used for the current application.</param>
    public ResourcePackagesService(IAppInfoProvider appInfoProvider, ILogger logger, ITelemetry telemetry)
    {
        this.appInfoProvider = appInfoProvider;
        this.logger = logger;
        this.telemetry = telemetry;
    }

    /// <inheritdoc/>
    public bool IsInstalled(string resourceId)
    {
        // This can be null when the manifest lists no languages, and then no resource id matches
        // it.
        string defaultResourceId = GetDefaultLanguageResourceId();
        if (resourceId == defaultResourceId)
        {
            return true; // We consider the default language as installed.
        }

        // A resource id counts as installed only when a package with that exact id is reported;
        // the comparison is ordinal and case-sensitive.
        return appInfoProvider.GetResourcePackages().Where(x => x.ResourceId == resourceId).FirstOrDefault() != null;
    }

    /// <inheritdoc/>
    public async Task<bool> InstallResourcePackage(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        logger.LogInfo($"ResourcePackagesService: Installing Resource Package langauge {resourceId}. ResourceId: {resourceId}");

        // The transaction is named after the app family name plus the resource id, so each
        // language install is tracked separately.
        ITransaction transaction = telemetry.StartTransaction("ResourcePackageInstall", $"{appInfoProvider.GetAppFamilyName()}.{resourceId}");

        bool success = false;

        try
        {
            await InstallResourcePackageInternal(resourceId, progressCallback, cancellationToken);
            success = true;

            transaction.Finish(SpanStatus.Ok);
        }
        catch (OperationCanceledException)
        {
            logger.LogInfo($"ResourcePackagesService: Installing Resource Package langauge {resourceId} was cancelled.");
            transaction.Finish(SpanStatus.Cancelled);
            // Cancellation is rethrown rather than reported as false, so callers can tell a
            // cancelled install apart from a failed one.
            throw;
        }
        catch (Exception ex)
        {
            logger.LogInfo($"ResourcePackagesService: Failed Installing Resource Package language {resourceId}", ex);
            // The transaction is attached to the scope so the exception sent to error tracking is
            // linked to this install.
            telemetry.WithScope(scope =>
            {
                scope.Transaction = transaction;
                telemetry.SendException(ex, false);
            });

            // Other failures are swallowed after reporting, and the method returns false instead
            // of throwing.
            transaction.Finish(ex, SpanStatus.InternalError);
        }

        return success;
    }

    /// <inheritdoc/>
    public string GetResourceId(string languageId)
    {
        System.Globalization.CultureInfo cultureInfo = new(languageId);

        string twoLetterLanguage;

        // Any Chinese culture maps to the simplified package: both "zh-TW" and "zh-CN" give
        // "split.language-zh-hans".
        if (cultureInfo.TwoLetterISOLanguageName == "zh")
        {
            twoLetterLanguage = "zh-hans";
        }
        else
        {
            twoLetterLanguage = cultureInfo.TwoLetterISOLanguageName;
        }

        // For example, "fr-CA" gives "split.language-fr", so regional variants share one package.
        return "split.language-" + twoLetterLanguage;
    }

    /// <inheritdoc/>
    public abstract bool RegisterInstalledResourcePackages(IEnumerable<string> resourceIds, CancellationToken cancellationToken);

    /// <summary>
    /// Installs the specified resource package to the device.
    /// </summary>
    /// <param name="resourceId">The resource package identifier.</param>
    /// <param name="progressCallback">The method called when the package is downloading.</param>
    /// <param name="cancellationToken">An cancellation token instance used to cancel the operation.</param>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation status.</returns>
    protected abstract Task InstallResourcePackageInternal(string resourceId, Action<string, uint> progressCallback, CancellationToken cancellationToken);

    /// <summary>
    /// Gets the language that is considered installed by default.
    /// </summary>
    /// <returns>The language that is considered installed by default.</returns>
    private string GetDefaultLanguageResourceId()
    {
        string defaultResourceId = null;

        // Only the first manifest language is treated as the default.
        string language = ApplicationLanguages.ManifestLanguages.FirstOrDefault();
        if (!string.IsNullOrEmpty(language))
        {
            defaultResourceId = GetResourceId(language);
        }

        return defaultResourceId;
    }

    protected void RaiseCloseAppRequestedBySystem()
    {
        // Subclasses call this when the system requires the app to close.
        this.CloseAppRequestedBySystem?.Invoke(this, EventArgs.Empty);
    }
}
