using System;
using System.IO;
using OfficeSuite.Cef;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    public class OrganizerStartTests
    {
        /// <summary>
        /// The Organizer's App sets the embedded browser up in its constructor, loads it before the mail
        /// application runs and unloads it on exit.
        /// </summary>
        [Fact]
        public void EmbeddedBrowser_LoadsOnlyAfterItsSetUp_WithItsCacheFolder_OncePerProcess()
        {
            string cache = Path.Combine(Path.GetTempPath(), "officesuite-cef-" + Guid.NewGuid().ToString("N"));
            try
            {
                CefLoader.Unload();
                Assert.Throws<ArgumentNullException>(() => CefLoader.Setup(null));

                CefLoader.Setup(new CefAppSettings { CachePath = cache, LogSeverity = LogSeverity.Disable });
                Assert.False(Directory.Exists(cache));

                CefLoader.EnsureInitialized();
                CefLoader.EnsureInitialized();
                Assert.True(CefLoader.IsInitialized);
                Assert.True(Directory.Exists(cache));
                Assert.Throws<InvalidOperationException>(() => CefLoader.Setup(new CefAppSettings { CachePath = cache }));

                CefLoader.Unload();
                Assert.False(CefLoader.IsInitialized);
                CefLoader.Setup(new CefAppSettings { CachePath = cache });
            }
            finally
            {
                CefLoader.Unload();
                if (Directory.Exists(cache))
                {
                    Directory.Delete(cache, true);
                }
            }
        }
    }
}
