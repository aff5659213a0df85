using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class AppxManifestReaderTests
    {
        private const string Foundation = "http://schemas.microsoft.com/appx/manifest/foundation/windows10";

        /// <summary>
        /// Reads a package held in memory as a zip, as the package readers of the updater do.
        /// </summary>
        private sealed class ZipPackageReader : IAppxPackageReader
        {
            private readonly byte[] package;

            public ZipPackageReader(byte[] package) => this.package = package;

            public ArchiveEntryHandle ReadFile(string path)
            {
                var archive = new ZipArchive(new MemoryStream(package), ZipArchiveMode.Read);
                return new ArchiveEntryHandle(archive, archive.GetEntry(path));
            }

            public IAppxPackageReader ReadPackage(string path, CancellationToken cancellationToken)
            {
                using (var entry = ReadFile(path))
                using (var bytes = new MemoryStream())
                {
                    entry.Content.CopyTo(bytes);
                    return new ZipPackageReader(bytes.ToArray());
                }
            }

            public void Dispose() { }
        }

        private sealed class PackageReaders : IAppxPackageReaderFactory
        {
            public readonly Dictionary<Uri, byte[]> Packages = new Dictionary<Uri, byte[]>();

            public Task<IAppxPackageReader> CreateSmallFilePackageReaderAsync(Uri uri, CancellationToken cancellationToken) =>
                Task.FromResult<IAppxPackageReader>(new ZipPackageReader(Packages[uri]));

            public Task<IAppxPackageReader> CreateLargeFilePackageReaderAsync(Uri uri, CancellationToken cancellationToken) =>
                CreateSmallFilePackageReaderAsync(uri, cancellationToken);
        }

        private static byte[] Zip(string entryName, byte[] content)
        {
            using (var bytes = new MemoryStream())
            {
                using (var archive = new ZipArchive(bytes, ZipArchiveMode.Create))
                using (var entry = archive.CreateEntry(entryName).Open())
                {
                    entry.Write(content, 0, content.Length);
                }

                return bytes.ToArray();
            }
        }

        private static byte[] Package(string dependencies) => Zip("AppxManifest.xml", Encoding.UTF8.GetBytes(
            $@"<Package xmlns=""{Foundation}"" xmlns:uap6=""http://schemas.microsoft.com/appx/manifest/uap/windows10/6""
  xmlns:win32dependencies=""http://schemas.microsoft.com/appx/manifest/externaldependencies""><Dependencies>{dependencies}</Dependencies></Package>"));

        private static Task<List<AppxManifestDependency>> Read(string dependencies) =>
            new AppxManifestReader(new AsyncXDocumentLoader()).Read(new ZipPackageReader(Package(dependencies)), default);

        [Fact]
        public async Task TheDependenciesOfAnAppInstallersBundleAndOptionalPackagesAreRead()
        {
            var readers = new PackageReaders();
            var bundle = new Uri("file:///updates/Suite.msixbundle");
            var fonts = new Uri("file:///updates/Fonts.msix");
            readers.Packages[bundle] = Zip("Suite.msixbundle", Package(@"<PackageDependency Name=""Microsoft.VCLibs.140.00"" Publisher=""CN=Microsoft"" MinVersion=""14.0.30704.0"" />
<win32dependencies:ExternalDependency Name=""Microsoft.WebView2"" Publisher=""CN=Microsoft"" MinVersion=""1.0.0.0"" Optional=""true"" />"));
            readers.Packages[fonts] = Package(@"<PackageDependency Name=""Suite.Core"" Publisher=""CN=Suite"" uap6:Optional=""true"" />");
            var installer = new AppInstaller(new Uri("file:///updates/Suite.appinstaller"), new Version(1, 0), null,
                new MainBundle("Suite", "CN=Suite", bundle, new Version(1, 0)),
                new[] { new OptionalPackage("Fonts", "CN=Suite", fonts, new Version(1, 0)) }, new DependencyPackage[0]);

            var dependencies = await new AppInstallerDependenciesProvider(new RecordingLogger(), readers,
                new AppxManifestReader(new AsyncXDocumentLoader())).GetDependenciesAsync(installer, default);

            Assert.Equal(new[] { "Microsoft.VCLibs.140.00", "Microsoft.WebView2", "Suite.Core" }, dependencies.Select(d => d.Name));
            Assert.Equal(new AppxManifestDependency(DependencyType.PackageDependency, "Microsoft.VCLibs.140.00", "CN=Microsoft", false,
                new Version(14, 0, 30704, 0)), dependencies[0]);
            Assert.True(dependencies[1].IsWebView2);
            Assert.Equal(DependencyType.ExternalDependency, dependencies[1].Type);
            Assert.True(dependencies[2].Optional);
        }

        [Fact]
        public async Task OptionalAndMinVersionAreReadOnlyWhereAndAsTheManifestSchemaPutsThem()
        {
            var dependencies = await Read(@"<PackageDependency Name=""A"" Optional=""true"" MinVersion=""one"" />
<ExternalDependency Name=""B"" /><win32dependencies:ExternalDependency Name=""C"" uap6:Optional=""true"" />");

            Assert.Equal(new[] { "A", "C" }, dependencies.Select(d => d.Name));
            Assert.False(dependencies[0].Optional);
            Assert.Equal(new Version(), dependencies[0].MinVersion);
            Assert.False(dependencies[1].Optional);
            Assert.False(new AppxManifestDependency(DependencyType.PackageDependency, "microsoft.webview2", "", false, new Version()).IsWebView2);
        }

        [Fact]
        public async Task AnAppInstallerWithoutMainPackageOrBundleIsRefused()
        {
            var installer = new AppInstaller(new Uri("file:///updates/Suite.appinstaller"), new Version(1, 0), null, null,
                new OptionalPackage[0], new DependencyPackage[0]);

            await Assert.ThrowsAsync<ArgumentNullException>(() => new AppInstallerDependenciesProvider(new RecordingLogger(),
                new PackageReaders(), new AppxManifestReader(new AsyncXDocumentLoader())).GetDependenciesAsync(installer, default));
        }
    }
}
