/*
 * Loads a typed tag manager configuration from one XML file on first request, caches it, and
 * reloads it whenever the file's last-write time changes, raising Changed after each reload. The
 * constructor makes sure the directory exists and starts a FileSystemWatcher filtered to that
 * single file. Each watcher event is queued on the dispatcher at low priority, where bursts of
 * events are filtered out before ProvideCore replaces the cache. Subclasses supply GetDefault and
 * SetDefaultIfNotPresent, and can build parts of their configuration through helpers that read a
 * lazily created proxy for view mode, an A/B test group, and pipe-separated in-app product
 * strings.
 */
namespace MiraLor.TagManager.Providers;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.GarnoVia.Types;
using OfficeSuite.TagManager.OneStep;
using OfficeSuite.TagManager.ViewMode;
using QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// Represents the base class to provide tag manager configuration and notify of when it changes.
/// </summary>
public abstract class TagManagerConfigProvider<T> : IChangeable, IDisposable
    where T : ITagManagerConfiguration
{
    /// <summary>
    /// Production check read by GetViewModeConfigOrDefault; it starts as
    /// AppConfiguration.IsBuildTypeProduction and can be replaced through Provide or by a subclass.
    /// </summary>
    protected Func<bool> isBuildTypeProd;

    private readonly FileSystemWatcher fileSystemWatcher;
    private readonly IDispatcher dispatcher;
    private readonly TagManagerXmlSerializer<T> tagManagerConfigStore;
    private readonly Func<TagManagerProxy> createGarnoVia;

    /// <summary>
    /// Created on the first GetGarnoVia call and reused for the lifetime of the provider.
    /// </summary>
    private TagManagerProxy garnoVia;
    private bool disposed;
    /// <summary>
    /// Cached configuration, filled by the first GetConfig call or by a handled file change.
    /// </summary>
    private T config;
    /// <summary>
    /// Write time seen by the last handled change event; it starts at the DateTime default, so the
    /// first event is far past the 20 ms filter.
    /// </summary>
    private DateTime lastWriteTime;

    public TagManagerConfigProvider(string configFilePath, IDispatcher dispatcher, Func<TagManagerProxy> createGarnoVia)
    {
        var configPathDirectory = Path.GetDirectoryName(configFilePath);
        var configFileName = Path.GetFileName(configFilePath);

        this.tagManagerConfigStore = new TagManagerXmlSerializer<T>(configFilePath);
        this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        this.createGarnoVia = createGarnoVia ?? throw new ArgumentNullException(nameof(createGarnoVia));

        this.isBuildTypeProd = () => AppConfiguration.IsBuildTypeProduction;

        // FileSystemWatcher rejects a directory that does not exist, so the directory has to be
        // created before the watcher below.
        EnsureDirectoryCreated(configPathDirectory);

        fileSystemWatcher = new FileSystemWatcher(path: configPathDirectory, filter: configFileName);
        // Only last-write changes raise Changed, so renames and deletions of the file are not
        // handled.
        fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
        fileSystemWatcher.Changed += ConfigChanged;
        fileSystemWatcher.EnableRaisingEvents = true;
    }

    public event EventHandler Changed;

    /// <summary>
    /// A supplied check replaces the stored one for all later calls, not only this one; an already
    /// cached config is returned unchanged.
    /// </summary>
    public T Provide(Func<bool> isBuildTypeProd = null)
    {
        if (isBuildTypeProd != null)
        {
            this.isBuildTypeProd = isBuildTypeProd;
        }

        return GetConfig();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    public TagManagerProxy GetGarnoVia()
    {
        if (garnoVia == null)
        {
            this.garnoVia = this.createGarnoVia();
        }

        return this.garnoVia;
    }

    protected T GetConfig()
    {
        if (config == null)
        {
            config = ProvideCore();
        }

        return config;
    }

    protected void OnConfigChanged()
    {
        Changed?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls return here, so the watcher is disposed only once.
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            // Only the watcher is released; the cached config and proxy stay referenced.
            fileSystemWatcher?.Dispose();
        }

        disposed = true;
    }

    protected abstract T GetDefault();

    protected abstract T SetDefaultIfNotPresent(T tagManagerConfig);

    protected ViewModeConfiguration GetViewModeConfigOrDefault(bool enableViewModeInDebug)
    {
        TagManagerProxy tagManager = GetGarnoVia();

        // The debug switch counts only when the production check returns false.
        bool enableInDebug = enableViewModeInDebug && !this.isBuildTypeProd();

        // View mode is configured only when enableViewMode exists or is enabled for a debug build;
        // the other two flags default to false when absent.
        if (tagManager.TryGetBool("enableViewMode", out bool enableViewMode) || enableInDebug)
        {
            tagManager.TryGetBool("signInToEdit", out bool restrictEditingToSignedInUsers);
            tagManager.TryGetBool("showOnboarding", out bool showOnboarding);

            // Example: enableViewMode present and false, enableViewModeInDebug true on a
            // non-production build, so the result is enabled because enableInDebug is true.
            return new ViewModeConfiguration(
                enableViewMode || enableInDebug,
                restrictEditingToSignedInUsers,
                showOnboarding);
        }

        return ViewModeConfiguration.Default;
    }

    protected string GetGarnoViaAbTestGroupOrDefault()
    {
        TagManagerProxy garnoVia = GetGarnoVia();

        if (garnoVia.TryGetString("abTestGroup",  out var abTestValue))
        {
            return abTestValue;
        }

        // An empty string, not null, means the key was absent.
        return string.Empty;
    }

    /// <summary>
    /// Example: "prod1|isSelected=TRUE|type=sub" yields product "prod1", selected true
    /// (case-insensitive), highlighted false, type "sub" and a null discount code.
    /// </summary>
    protected bool TryGetInAppConfig(string inAppConfigStr, out InAppConfig inAppConfig)
    {
        inAppConfig = null;

        if (!string.IsNullOrEmpty(inAppConfigStr))
        {
            // Only the whole string is trimmed; spaces around each token stay, so "prod1 |x=y"
            // gives the product id "prod1 ".
            var tokens = inAppConfigStr.Trim().Split('|');
            if (tokens.Any())
            {
                var productId = tokens.FirstOrDefault();

                // parse optional parameters like isSelected=true|isHighlighted=false
                var parameters = GetInAppParameters(tokens.Skip(1));

                // A blank product id, as in "|isSelected=true", returns false with inAppConfig
                // left null.
                if (!string.IsNullOrWhiteSpace(productId))
                {
                    parameters.TryGetValue("isSelected", out string isSelected);
                    parameters.TryGetValue("isHighlighted", out string isHighlighted);
                    parameters.TryGetValue("type", out string inAppType);
                    parameters.TryGetValue("discountCode", out string discountCode);

                    bool isSelectedBool = isSelected?.Equals("true", StringComparison.OrdinalIgnoreCase) ?? false;
                    bool isHighlightedBool = isHighlighted?.Equals("true", StringComparison.OrdinalIgnoreCase) ?? false;

                    inAppConfig = new InAppConfig(productId, discountCode, isSelectedBool, isHighlightedBool, inAppType);
                    return true;
                }
            }
        }

        return false;
    }

    protected Dictionary<string, string> GetInAppParameters(IEnumerable<string> inAppTokens)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        foreach (var token in inAppTokens)
        {
            // Tokens without exactly one '=' are skipped: "flag" and "a=b=c" both add nothing.
            var tokens = token.Split('=');
            if (tokens.Length == 2)
            {
                // Dictionary.Add throws ArgumentException on a repeated key, such as
                // "isSelected=true|isSelected=false".
                result.Add(tokens[0], tokens[1]);
            }
        }

        return result;
    }

    private T ProvideCore()
    {
        try
        {
            // The loaded value still goes through SetDefaultIfNotPresent; exceptions other than
            // TagManagerLoadingException propagate to GetConfig or to the change handler.
            T result = tagManagerConfigStore.Load();
            return SetDefaultIfNotPresent(result);
        }
        catch (TagManagerLoadingException)
        {
            // return default (empty) config
            return GetDefault();
        }
    }

    private void ConfigChanged(object sender, FileSystemEventArgs e)
    {
        // The watcher raises events on its own thread; queuing the work on the dispatcher means
        // the cache and the Changed event are updated there.
        this.dispatcher.InvokeAsync(
            () =>
            {
                var oldConfigWriteTime = lastWriteTime;

                lastWriteTime = File.GetLastWriteTime(e.FullPath);

                // filter multiple changed events for file based on write time delta
                var changeEventDelta = lastWriteTime - oldConfigWriteTime;

                // Example: writes at 10:00:00.000 and 10:00:00.010 give a 10 ms delta, so the
                // second is skipped; a write one second later reloads. A zero or negative delta is
                // also skipped.
                if (changeEventDelta > TimeSpan.FromMilliseconds(20))
                {
                    config = this.ProvideCore();
                    OnConfigChanged();
                }
            },
            priority: DispatcherPriority.Low);
    }

    private void EnsureDirectoryCreated(string path)
    {
        bool isExists = Directory.Exists(path);

        if (!isExists)
        {
            Directory.CreateDirectory(path);
        }
    }
}
