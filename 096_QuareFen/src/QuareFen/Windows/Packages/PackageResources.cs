using System.Text.RegularExpressions;
using System.Collections;
using System.IO;
using Windows.ApplicationModel.Resources.Core;

namespace QuareFen.Windows.Packages;

public class PackageResources
{
    /// <summary>
    /// Returns each first-level folder under basePath whose resources resolve to a real match for
    /// the language, not the default fallback.
    /// </summary>
    public static IList<string> GetLanguageSpecificDirectories(string basePath, string language)
    {
        var resourceMap = ResourceManager.Current.MainResourceMap;

        var uniqueDirectories = new List<string>();

        // An empty base matches every key; otherwise a trailing slash is forced so "a" does not
        // match "ab/...". Example: "docs/" and "docs" both become "docs/".
        string normalizedBase = string.IsNullOrEmpty(basePath) ? string.Empty : basePath.TrimEnd('/') + "/";
        
        ResourceContext context = ResourceContext.GetForViewIndependentUse();
        context.Languages = new string[1] { language };

        foreach (var kvp in resourceMap)
        {
            var resourceKey = kvp.Key;

            // Ensure the resource key starts with the base path
            if (!resourceKey.StartsWith(normalizedBase, StringComparison.Ordinal))
                continue;

            var relativePath = resourceKey.Substring(normalizedBase.Length);

            // Find the first '/' to separate language directory from the rest of the path
            int firstSlash = relativePath.IndexOf('/');
            // Zero or negative means a file directly under the base or an empty folder name, so
            // neither counts as a language folder.
            if (firstSlash > 0)
            {
                var langDirName = relativePath.Substring(0, firstSlash);
                var langDirPath = normalizedBase + langDirName;

                // Once a folder is accepted, later keys in it skip the resolve; a folder whose
                // first key fails may still be added by a later one.
                if (!uniqueDirectories.Contains(langDirPath))
                {
                    try
                    {
                        var namedResource = kvp.Value;
                        ResourceCandidate resourceCandidate = namedResource.Resolve(context);

                        // IsMatchAsDefault means only the fallback candidate fit, which would list
                        // folders for languages not asked for.
                        if (resourceCandidate.IsMatch && !resourceCandidate.IsMatchAsDefault)
                        {
                            uniqueDirectories.Add(langDirPath);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                
            }
        }

        return uniqueDirectories;
    }

    /// <summary>
    /// Lists resource keys, not disk paths, under path whose file name fits the pattern; separators
    /// are '/' only.
    /// </summary>
    public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
    {
        var resourceMap = ResourceManager.Current.MainResourceMap;

        // Retrieve all resource keys
        var allResourceKeys = new List<string>();

        string normalizedBase = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";

        // Convert the searchPattern into a regular expression
        System.Text.RegularExpressions.Regex searchRegex = SearchPatternToRegex(searchPattern);

        foreach (var kvp in resourceMap)
        {
            var resourceKey = kvp.Key;

            // Ensure the resource key starts with the base path
            if (!resourceKey.StartsWith(normalizedBase, StringComparison.Ordinal))
                continue;

            var relativePath = resourceKey.Substring(normalizedBase.Length);

            // For TopDirectoryOnly, skip resource keys that have additional directories
            if (searchOption == SearchOption.TopDirectoryOnly && relativePath.Contains("/"))
                continue;

            // Extract the file name
            var fileName = relativePath.Contains("/")
                ? relativePath.Substring(relativePath.LastIndexOf('/') + 1)
                : relativePath;

            // Matching is on the file name only, case-insensitive, so "*.txt" matches "sub/A.TXT"
            // in a recursive search.
            if (searchRegex.IsMatch(fileName))
                allResourceKeys.Add(resourceKey);
        }

        return allResourceKeys;
    }

    // Helper method to convert file search patterns into regex
    private static System.Text.RegularExpressions.Regex SearchPatternToRegex(string pattern)
    {
        // Escape special regex characters in the pattern
        var regexPattern = System.Text.RegularExpressions.Regex.Escape(pattern)
            .Replace("\\*", ".*")  // Convert '*' to '.*'
            .Replace("\\?", ".");  // Convert '?' to '.'

        // Anchor the regex to match the whole file name
        return new System.Text.RegularExpressions.Regex($"^{regexPattern}$", RegexOptions.IgnoreCase);
    }
}
