using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The word processor's start (001's App.OnStartup) merges its resources from a page of the library, which it
    /// names by a pack URI: that page must be one that the library compiles, or the start ends before any window.
    /// </summary>
    public class WordStartResourcesTests
    {
        [Fact]
        public void ThePageThatTheStartMergesIsCompiledInTheLibrary()
        {
            string app = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WordProcessor", "App.cs"));
            Match uri = Regex.Match(app, "pack://application:,,,/OfficeSuite;component/(?<page>[^\"]+)\\.xaml");

            Assert.True(uri.Success);
            Assert.Contains(uri.Groups["page"].Value.ToLowerInvariant() + ".baml", LibraryPages());
        }

        /// <summary>The compiled pages of the library (OfficeSuite.g.resources), by the names that pack URIs give.</summary>
        private static List<string> LibraryPages()
        {
            var pages = new List<string>();
            using (Stream stream = typeof(MiraLor.FileOpening.SupportedExtensions).Assembly.GetManifestResourceStream("OfficeSuite.g.resources"))
            using (var reader = new ResourceReader(stream))
            {
                IDictionaryEnumerator entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    pages.Add((string)entry.Key);
                }
            }

            return pages;
        }
    }
}
