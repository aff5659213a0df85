using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Wpf.Themes
{
    /// <summary>
    /// The resource dictionaries of each theme, by their pack URIs.
    /// </summary>
    public class ThemedResourceDictionarySources
    {
        private readonly Dictionary<ApplicationTheme, List<Uri>> sources = new Dictionary<ApplicationTheme, List<Uri>>();

        public void AddSource(ApplicationTheme applicationTheme, string source)
        {
            if (!sources.TryGetValue(applicationTheme, out List<Uri> themeSources))
            {
                sources[applicationTheme] = themeSources = new List<Uri>();
            }

            themeSources.Add(new Uri(source, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// The sources of <paramref name="applicationTheme"/>; those of Light for a theme that has none.
        /// </summary>
        public IReadOnlyList<Uri> GetSources(ApplicationTheme applicationTheme)
        {
            return sources.TryGetValue(applicationTheme, out List<Uri> themeSources) || sources.TryGetValue(ApplicationTheme.Light, out themeSources)
                ? themeSources
                : Array.Empty<Uri>();
        }

        public bool Contains(Uri source)
        {
            return sources.Values.Any(themeSources => themeSources.Contains(source));
        }
    }
}
