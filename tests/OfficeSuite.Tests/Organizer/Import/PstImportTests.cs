using System;
using System.IO;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Import;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Import
{
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class PstImportTests
    {
        /// <summary>
        /// The import wizard opens an archive through the registered factory: on the plain XstReader stand-in an
        /// existing file is refused with a non-IO error (the wizard's import-error branch), a missing one fails as
        /// a missing file (its file-not-found branch).
        /// </summary>
        [Fact]
        public void Opening_an_archive_through_the_registered_import_service_ends_in_the_import_error_paths()
        {
            var dataDirectory = Path.Combine(Path.GetTempPath(), "officesuite-pst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDirectory);
            try
            {
                var scope = ServiceScope.CreateApplicationScope();
                scope.Services.AddSingleton<ILogger>(new TestLogger());
                scope.Services.AddSingleton<IGlobalSettings>(new OfficeSuite.Tests.Organizer.Storage.StorageFixture.FolderSettings(dataDirectory));
                scope.Services.AddSingleton<IMemoryStreamFactory, RecyclableMemoryStreamFactory>();
                scope.Services.AddTransient<IMailMessageContentDecoder, MailMessageContentDecoder>();
                scope.Services.AddTransient<IHtmlToTextConverter, HtmlToTextConverter>();
                scope.Services.AddTransient<IPlainTextToHtmlConverter, PlainTextToHtmlConverter>();
                scope.AddCalendarCoreApplicationServices();
                scope.Services.AddOrganizerImportServices();
                var provider = scope.BuildServiceProvider();
                var importServiceFactory = provider.GetService<Func<string, IPstImportService>>();

                var archive = Path.Combine(dataDirectory, "archive.pst");
                File.WriteAllBytes(archive, new byte[] { 0x21, 0x42, 0x44, 0x4E });
                Assert.Throws<NotSupportedException>(() => importServiceFactory(archive).OpenPstFile());
                Assert.Throws<FileNotFoundException>(() => importServiceFactory(Path.Combine(dataDirectory, "missing.pst")).OpenPstFile());
            }
            finally
            {
                Directory.Delete(dataDirectory, true);
            }
        }
    }
}
