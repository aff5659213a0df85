using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using OfficeSuite.Localization;
using Xunit;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The synchroniser and the launcher localize their texts as LStrings that their start merges into the application
    /// resources (LocalizationDictionaries.GetMerged). WPF's loader can't run under Mono: the pages are found in the
    /// library's compiled resources, and the English page's texts read from its XAML.
    /// </summary>
    public class SynchronizerTextsTests
    {
        [Fact]
        public void TheMergedDictionariesArePagesOfTheLibrary_AndTheMoveAndSpaceMessagesTakeTheirCallersArguments_AndTheFeaturesHaveTexts()
        {
            var uris = (List<string>)typeof(LocalizationDictionaries)
                .GetField("mergedUris", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new LocalizationDictionaries());
            var pages = new HashSet<string>();
            using (var stream = typeof(LocalizationDictionaries).Assembly.GetManifestResourceStream("OfficeSuite.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                    pages.Add((string)entry.Key);
            }
            foreach (var uri in uris)
            {
                Assert.StartsWith("/OfficeSuite;component/", uri);
                Assert.Contains(Path.ChangeExtension(uri.Substring("/OfficeSuite;component/".Length), ".baml").ToLowerInvariant(), pages);
            }

            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "105_OfficeSuiteLocalization")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var english = XDocument.Load(Path.Combine(root, "105_OfficeSuiteLocalization/src/Languages/GlobalResourceDictionary.en-US.xaml"))
                .Root.Elements().ToDictionary(e => (string)e.Attribute(x + "Key"));
            Assert.All(english.Values, e => Assert.False(string.IsNullOrEmpty((string)e.Attribute("Comment"))));

            // MainWindowViewModel's move and missing-folder messages, CloudStorageToStringConverter's space.
            Assert.Contains(@"D:\Sync", string.Format((string)english["OSS_ConfirmRootFolderMove"].Attribute("Value"), @"D:\Sync"));
            Assert.Contains(@"D:\Sync", string.Format((string)english["OSS_MovedSuccessfully"].Attribute("Value"), @"D:\Sync"));
            Assert.Contains(@"D:\Sync", string.Format((string)english["OSS_MissingRootFolderQuestion"].Attribute("Value"), "user@example.com", @"D:\Sync"));
            Assert.Contains("5 GB", string.Format((string)english["OSS_CloudSpace"].Attribute("Value"), "1 GB", "5 GB"));
            // The go-premium window's features, shown through their DescriptionKey.
            Assert.All(new GeneralPremiumFeatures().GetFeatures(), feature => Assert.Contains(feature.DescriptionKey, english.Keys));
        }
    }
}
