/*
 * Supplies the About page's list of used libraries. It loads two XML resources embedded in the
 * application through pack URIs and returns exactly two entries, the common list first and the
 * synchronizer list second.
 */
using System;
using System.Collections.Generic;
using MiraLor.Controls.FileMenuWindow.About;

namespace SynchronizerApp.Services
{
    public class SynchronizerLibrariesUsedProvider : ILibrariesUsedProvider
    {
        public IEnumerable<LibsUsed> Provide()
        {
            var commonLibraries =
                new Uri(
                    "pack://application:,,,/OfficeSuite;component/commonlibs.xml");

            var synchronizerLibraries =
                new Uri("pack://application:,,,/OfficeSuite;component/synchronizerlibs.xml");

            var combined = new List<LibsUsed>
            {
                LibrariesUsedGenerator.LoadLibrariesXmlResource(commonLibraries),
                LibrariesUsedGenerator.LoadLibrariesXmlResource(synchronizerLibraries),
            };

            return combined;
        }
    }
}
