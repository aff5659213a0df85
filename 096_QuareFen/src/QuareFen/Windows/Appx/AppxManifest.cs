/*
 * Exposes the running package's manifest as a shared, lazily built parser. On the first read of
 * CurrentPackage it loads AppxManifest.xml from the current package's install folder and wraps it
 * in an AppxManifestParser. Every later read returns that same parser without reloading the file.
 */
using System.IO;
using System.Xml;

namespace QuareFen.Windows.Appx
{
    public class AppxManifest
    {
        public static IAppxManifest CurrentPackage { get => currentPackageInstance.Value; }

        private static Lazy<AppxManifestParser> currentPackageInstance = new(() => CreateCurrentPackageAppxManifestParser());

        private static AppxManifestParser CreateCurrentPackageAppxManifestParser()
        {
            string installedPath = MSPackage.Current.InstalledPath;
            XmlDocument appxLocationDocument = new XmlDocument();
            appxLocationDocument.Load(Path.Combine(installedPath, "AppxManifest.xml"));
            var manifestParser = new AppxManifestParser(appxLocationDocument, installedPath);
            return manifestParser;
        }
    }
}
