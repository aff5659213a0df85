/*
 * Holds one application's shortcut settings and resolves its paths lazily. The constructor rejects
 * an empty executable, icon or file string, then defers all placeholder expansion to the first
 * read. The icon's [{Package}] token becomes the install location, and the file's [{Desktop}]
 * token becomes the current user's desktop folder. Each value is computed on first access and then
 * cached. The absolute executable path joins the install location with the relative path, and the
 * alias path lies under the user's local app data WindowsApps folder.
 */
using System.IO;
namespace QuareFen.Windows.Appx;

public class WindowsShortcutExtension
{
    private readonly string localAppDataWindowsAppsPath = Path.Combine(
        Environment.SpecialFolder.LocalApplicationData.ToString(),
        @"Microsoft\WindowsApps");

    private readonly string iconXmlString;

    private readonly string fileXmlString;

    private readonly Lazy<string> icon;

    private readonly Lazy<string> file;

    private readonly Lazy<string> applicationExecutableAbsolutePath;

    private readonly Lazy<string> executionAliasAbsolutePath;

    internal WindowsShortcutExtension(
        string applicationExecutable,
        string applicationId,
        string iconXmlString,
        string fileXmlString,
        string descriptionXmlString,
        string executionAlias,
        string packageInstallLocation)
    {
        if (string.IsNullOrEmpty(applicationExecutable))
        {
            throw new ArgumentException($"'{nameof(applicationExecutable)}' cannot be null or empty.", nameof(applicationExecutable));
        }

        if (string.IsNullOrEmpty(iconXmlString))
        {
            throw new ArgumentException($"'{nameof(iconXmlString)}' cannot be null or empty.", nameof(iconXmlString));
        }

        if (string.IsNullOrEmpty(fileXmlString))
        {
            throw new ArgumentException($"'{nameof(fileXmlString)}' cannot be null or empty.", nameof(fileXmlString));
        }

        this.iconXmlString = iconXmlString;
        this.fileXmlString = fileXmlString;
        // A null description becomes empty. Application id, execution alias and install location
        // are not validated, so a null alias or install location only throws when the matching
        // absolute path is first read.
        Description = descriptionXmlString ?? string.Empty;

        icon = new Lazy<string>(() => ReplacePlaceholderIfFoundInString(iconXmlString, "[{Package}]", () => packageInstallLocation));
        // Passing false makes this Lazy not thread-safe, unlike the others, which use the default
        // thread-safe mode. The desktop folder is looked up only if the placeholder is present.
        file = new Lazy<string>(() => ReplacePlaceholderIfFoundInString(fileXmlString, "[{Desktop}]", () => Environment.GetFolderPath(Environment.SpecialFolder.Desktop)), false);
        applicationExecutableAbsolutePath = new Lazy<string>(() => Path.Combine(packageInstallLocation, applicationExecutable));

        ApplicationExecutableRelativePath = applicationExecutable;
        ApplicationId = applicationId;
        ExecutionAlias = executionAlias;
        executionAliasAbsolutePath = new Lazy<string>(() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\WindowsApps", executionAlias));
    }

    private static string ReplacePlaceholderIfFoundInString(string originalString, string placeholder, Func<string> newValueProvider)
    {
        // The Contains check skips the value provider when the placeholder is absent, so no folder
        // lookup happens. For example, x.png comes back unchanged, while [{Package}]\x.png with
        // install location C:\p becomes C:\p\x.png.
        if (originalString.Contains(placeholder))
        {
            return originalString.Replace(placeholder, newValueProvider.Invoke());
        }
        else
        {
            return originalString;
        }
    }

    public string ApplicationExecutableAbsolutePath => applicationExecutableAbsolutePath.Value;

    public string ApplicationExecutableRelativePath { get; }

    public string ApplicationId { get; }

    public string Icon => icon.Value;

    public string File => file.Value;

    public string Description { get; }

    public string ExecutionAlias { get; }

    public string ExecutionAliasAbsolutePath => executionAliasAbsolutePath.Value;
}
