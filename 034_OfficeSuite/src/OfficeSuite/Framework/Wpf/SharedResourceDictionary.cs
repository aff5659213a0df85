/*
 * Its Source setter loads each normalized URI once and stores the result in a process-wide static
 * cache. Later dictionaries with the same URI merge the cached instance instead of loading it
 * again. DesignOnly dictionaries skip loading at run time, and load errors are swallowed only in
 * design mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace OfficeSuite.Framework.Wpf;

public class SharedResourceDictionary : ResourceDictionary
{
    private bool designOnly;
    private Uri sourceUri;

    private static readonly Dictionary<Uri, ResourceDictionary> SharedDictionaries = new();

    public bool DesignOnly
    {
        get { return designOnly; }
        set { designOnly = value; }
    }

    private static bool IsInDesignMode
    {
        get
        {
            // Reads the default metadata value of IsInDesignModeProperty rather than the value on
            // any particular element.
            return (bool)DependencyPropertyDescriptor.FromProperty(
                    DesignerProperties.IsInDesignModeProperty,
                    typeof(DependencyObject))
                .Metadata.DefaultValue;
        }
    }

    public new Uri Source
    {
        get => sourceUri;
        set
        {
            if (DesignOnly && !IsInDesignMode)
            {
                // Returning before sourceUri is assigned leaves Source null for DesignOnly
                // dictionaries at run time.
                return;
            }

            sourceUri = value;

            var uri = this.NormalizeUri(value);
            if (!SharedDictionaries.ContainsKey(uri))
            {
                try
                {
                    base.Source = value;
                }
                catch (Exception)
                {
                    if (!IsInDesignMode)
                    {
                        throw;
                    }
                }

                // The URI is cached even after a swallowed design-time load failure, so later
                // users merge this possibly empty dictionary.
                SharedDictionaries.Add(uri, this);
            }
            else
            {
                this.MergedDictionaries.Add(SharedDictionaries[uri]);
            }
        }
    }

    /// <summary>
    /// Maps theme paths one or two levels up to a single root-relative key; '../Themes/X.xaml' and
    /// '../../Themes/X.xaml' both become '/Themes/X.xaml'.
    /// </summary>
    private Uri NormalizeUri(Uri value)
    {
        if (value.OriginalString.StartsWith("../Themes"))
        {
            return new Uri(value.OriginalString.Replace("../", "/"), UriKind.Relative);
        }

        if (value.OriginalString.StartsWith("../../Themes"))
        {
            return new Uri(value.OriginalString.Replace("../../", "/"), UriKind.Relative);
        }

        return value;
    }
}
