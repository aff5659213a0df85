using Windows.ApplicationModel;
using System;
using System.IO;
using System.Xml;

namespace QuareFen.Windows
{
    /// <summary>
    /// Singleton that loads the AppXManifest.xml on the first access if the app has package identity.
    /// </summary>
    public class AppXManifest
    {
        public static AppXManifest Instance => instanceLazy.Value;

        /// <summary>
        /// The default Lazy mode is thread-safe, so the manifest is read at most once even under
        /// concurrent first access. If the constructor throws, that exception is cached and
        /// rethrown on every later access.
        /// </summary>
        private static Lazy<AppXManifest> instanceLazy = new Lazy<AppXManifest>(() => new AppXManifest());

        private XmlDocument document;

        private XmlNamespaceManager namespaceManager;

        private AppXManifest()
        {
            if (Package.Current != null)
            {
                var appxManifestPath = Path.Combine(Package.Current.InstalledLocation.Path, "AppxManifest.xml");
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(appxManifestPath);
                var namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
                // XPath 1.0 has no default namespace, so unprefixed names would only match
                // elements with no namespace. The "default" prefix lets queries reach the
                // foundation-namespace elements.
                namespaceManager.AddNamespace("default", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
                namespaceManager.AddNamespace("uap", "http://schemas.microsoft.com/appx/manifest/uap/windows10");

                this.document = xmlDocument;
                this.namespaceManager = namespaceManager;
            }
        }

        /// <summary>
        /// <para>Gets the name from the Protocol tag from the Application with the Id named ServiceHost.</para>
        /// <para>Expected xml path: /Package/Applications/Application[@Id='ServiceHost']/Extensions/Extension[@Category='windows.protocol']/Protocol/@Name</para>
        /// <exception cref="InvalidOperationException">Throws if xml path is not present in AppXManifest.xml.</exception>
        /// </summary>
        public string GetServiceHostProtocolName()
        {
            // Every prefix in this path must be registered in the constructor, or the query
            // throws.
            System.Xml.XmlNode protocolNode = this.document.SelectSingleNode("/default:Package/default:Applications/default:Application[@Id='ServiceHost']/default:Extensions/uap:Extension[@Category='windows.protocol']/uap:Protocol/@Name", this.namespaceManager);
            if (protocolNode == null)
                throw new InvalidOperationException("Your MSIX app manifest must have an <Application> entry.");

            // For an attribute node, InnerText is the attribute's value.
            return protocolNode.InnerText;
        }
    }
}
