using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using MiraLor.Controls.FileMenuWindow.About;
using Xunit;

namespace OfficeSuite.Tests.Resources
{
    /// <summary>
    /// The pages and resources that the programs load by pack URI or look up by key are in the library's
    /// OfficeSuite.g.resources (WPF doesn't load under Mono: the URIs are read from the loaders' source, the pages from the
    /// assembly).
    /// </summary>
    public class LibraryResourcesTests
    {
        private static readonly Dictionary<string, byte[]> LibraryPages = ReadLibraryPages();

        private static Dictionary<string, byte[]> ReadLibraryPages()
        {
            var pages = new Dictionary<string, byte[]>();
            using (Stream stream = typeof(LibsUsed).Assembly.GetManifestResourceStream("OfficeSuite.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    var copy = new MemoryStream();
                    ((Stream)entry.Value).CopyTo(copy);
                    pages[(string)entry.Key] = copy.ToArray();
                }
            }

            return pages;
        }

        private static string Source(string path)
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "OfficeSuite.sln")))
            {
                directory = directory.Parent;
            }

            return File.ReadAllText(Path.Combine(directory.FullName, path));
        }

        private static string LibraryPageName(string uri)
        {
            Match match = Regex.Match(uri, @"/OfficeSuite;component/(.+)$");
            return match.Success ? match.Groups[1].Value.ToLowerInvariant().Replace(".xaml", ".baml") : uri;
        }

        [Fact]
        public void EachPageThatTheOrganizerMergesAtItsStartIsAPageOfTheLibrary()
        {
            var uris = Regex.Matches(Source("099_OfficeSuiteOrganizerApp/src/ApplicationResources.cs"), @"AddSharedResourceDictionary\(""([^""]+)""\)")
                .Cast<Match>().Select(match => match.Groups[1].Value).ToList();

            Assert.NotEmpty(uris);
            Assert.Empty(uris.Where(uri => !LibraryPages.ContainsKey(LibraryPageName(uri))));
        }

        [Theory]
        [InlineData("windowbasestyle.baml", "DialogWindowBaseStyle,OfficeWindowTemplate")]
        [InlineData("pdfmainwindowresources.baml", "AnnotationToolTipStyle")]
        [InlineData("shapeselectionstyles.baml", "ShapeSelectionFrameStyle,ShapeResizerStyle0,ShapeResizerStyle1,ShapeResizerStyle2,ShapeResizerStyle3,ShapeResizerStyle4,ShapeResizerStyle5,ShapeResizerStyle6,ShapeResizerStyle7,RotatorFrameThumbStyle,ShapeFeatureHandleStyle,ShapeTextFeatureHandleStyle,ElementResizerStyle,ChartElementSelectionFrameStyle,ChartElementSelectionFrameStyleNonResizable,ChartMarkerStyle")]
        [InlineData("comments/threadedcommentsresources.baml", "CollapsedThreadContentTemplate,ExpandedThreadContentTemplate,ReplyTemplate,NewReplyTemplate,EditCommentTemplate,EditingButtonsTemplate,MissingContentTemplate,RepliesTemplate,DefaultCommentThreadControlStyle,DefaultAdditionalControlsStyle")]
        public void TheKeysThatFindResourceLooksUpAreDefinedInAPageOfTheLibrary(string page, string keys)
        {
            Assert.True(LibraryPages.ContainsKey(page), page);
            string baml = Encoding.UTF8.GetString(LibraryPages[page]);

            Assert.Empty(keys.Split(',').Where(key => !baml.Contains(key)));
        }

        /// <summary>
        /// The spreadsheet window's BanderolsPanelControl draws the .csv file's banderol: the panel's default style (its
        /// DefaultStyleKey is its own type, and the library has no theme dictionary) and the banderol's template, with its
        /// warning and close button, are in a page that the document programs' DocumentThemeResources merges at their start.
        /// </summary>
        [Fact]
        public void TheBanderolsPanelsStyleAndTheCsvBanderolsTemplateAreInAPageThatTheDocumentProgramsMerge()
        {
            var pages = Regex.Matches(Source("104_MiraLor/src/Themes/DocumentThemeResources.cs"), @"AddDictionary\(""([^""]+)""\)")
                .Cast<Match>().Select(match => Encoding.UTF8.GetString(LibraryPages[LibraryPageName(match.Groups[1].Value)])).ToList();

            Assert.Contains(pages, baml => new[] { "BanderolsPanelControl", "PossibleDataLossBanderolViewModel", "PossibleDataLossBanderolMessage", "CloseCommand" }
                .All(part => baml.Contains(part)));
        }

        [Fact]
        public void TheAboutPagesListsAndTemplateAreResourcesOfTheLibrary()
        {
            var sources = new[]
            {
                "104_MiraLor/src/Controls/FileMenuWindow/About/OfficeSuiteLibrariesUsedProvider.cs",
                "092_PDFEditorApp/src/Settings/PdfExtraLibrariesUsedProvider.cs",
                "027_SynchronizerApp/src/Services/SynchronizerLibrariesUsedProvider.cs"
            };
            var lists = sources.SelectMany(source => Regex.Matches(Source(source), @"""(pack://[^""]+\.xml)""").Cast<Match>())
                .Select(match => LibraryPageName(match.Groups[1].Value)).Distinct().ToList();
            var serializer = new XmlSerializer(typeof(LibsUsed));

            Assert.Equal(4, lists.Count);
            var libsUsed = lists.ToDictionary(list => list, list => (LibsUsed)serializer.Deserialize(new MemoryStream(LibraryPages[list])));
            Assert.Contains("Unity 5.11.10", libsUsed["commonlibs.xml"].LibrariesUsed);

            string templateUri = Regex.Match(Source("104_MiraLor/src/Controls/FileMenuWindow/About/LibrariesUsedGenerator.cs"), @"""(pack://[^""]+\.html)""").Groups[1].Value;
            string template = Encoding.UTF8.GetString(LibraryPages[LibraryPageName(templateUri)]);
            Assert.All(new[] { "{{LibrariesUsed}}", "{{ThirdPartyLicenses}}", "{{OptionalNotices}}", "{{Descriptions}}", "</head>" },
                part => Assert.Contains(part, template));
        }
    }
}
