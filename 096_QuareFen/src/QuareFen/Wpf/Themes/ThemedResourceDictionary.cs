using System;
using System.Collections.Generic;
using System.Windows;

namespace QuareFen.Wpf.Themes
{
    /// <summary>A dictionary whose content is made anew for each theme that is applied to it.</summary>
    public class ThemedResourceDictionary : ResourceDictionary
    {
        private readonly Func<ApplicationTheme, IEnumerable<ResourceDictionary>> createDictionaries;

        public ThemedResourceDictionary(Func<ApplicationTheme, ResourceDictionary> createDictionary)
            : this(theme => new[] { createDictionary(theme) })
        {
        }

        public ThemedResourceDictionary(Func<ApplicationTheme, IEnumerable<ResourceDictionary>> createDictionaries)
        {
            this.createDictionaries = createDictionaries;
        }

        public void Apply(ApplicationTheme applicationTheme)
        {
            MergedDictionaries.Clear();
            foreach (ResourceDictionary dictionary in createDictionaries(applicationTheme))
            {
                MergedDictionaries.Add(dictionary);
            }
        }
    }
}
