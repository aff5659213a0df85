/*
 * Reads an AppX package manifest with XPath to list desktop-shortcut extensions and application
 * entries, and to find a service-host protocol name. Both constructors end in the same state: a
 * loaded XmlDocument, the install folder that is passed on to each shortcut, and a namespace
 * manager whose prefixes every query depends on. Both listing methods skip applications whose
 * VisualElements set AppListEntry to 'none'.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace QuareFen.Windows.Appx
{
    internal class AppxManifestParser : IAppxManifest
    {
        private readonly XmlDocument document;
        private readonly string packageInstallLocation;
        private readonly XmlNamespaceManager namespaceManager;

        /// <summary>
        /// Loads AppxManifest.xml from the given folder. Load errors, such as a missing file or
        /// malformed XML, come from XmlDocument.Load and are raised here.
        /// </summary>
        internal AppxManifestParser(string packageInstallLocation)
            : this(LoadAppxManifestXmlDocument(packageInstallLocation), packageInstallLocation)
        {
        }

        internal AppxManifestParser(XmlDocument xmlDocument, string packageInstallLocation)
        {
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            // These prefixes belong to the queries below and need not match the prefixes written
            // in the manifest; only the namespace URIs must match. Elements in the manifest's
            // default namespace still need a prefix, here 'default', because XPath 1.0 cannot
            // match a default namespace.
            xmlNamespaceManager.AddNamespace("default", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
            xmlNamespaceManager.AddNamespace("uap", "http://schemas.microsoft.com/appx/manifest/uap/windows10");
            xmlNamespaceManager.AddNamespace("desktop7", "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7");
            xmlNamespaceManager.AddNamespace("uap3", "http://schemas.microsoft.com/appx/manifest/uap/windows10/3");
            xmlNamespaceManager.AddNamespace("desktop", "http://schemas.microsoft.com/appx/manifest/desktop/windows10");

            this.document = xmlDocument;
            this.packageInstallLocation = packageInstallLocation;
            this.namespaceManager = xmlNamespaceManager;
        }

        private static XmlDocument LoadAppxManifestXmlDocument(string packageInstallLocation)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(Path.Combine(packageInstallLocation, "AppxManifest.xml"));
            return xmlDocument;
        }

        public IEnumerable<WindowsShortcutExtension> GetWindowShortcutExtensions()
        {
            // Selects the Shortcut elements of windows.shortcut extensions under each listed
            // Application. An application marked AppListEntry='none' contributes no shortcuts even
            // if it declares some.
            var shortcutNodes = this.document.SelectNodes("//default:Application[not(uap:VisualElements/@AppListEntry='none')]" + "/default:Extensions/desktop7:Extension[@Category='windows.shortcut']" + "/desktop7:Shortcut", this.namespaceManager);

            List<WindowsShortcutExtension> windowsShortcutExtensionsList = new();

            foreach (XmlNode shortcutNode in shortcutNodes)
            {
                string icon = shortcutNode.Attributes["Icon"]?.Value;
                string shortcutFileName = shortcutNode.Attributes["File"]?.Value;
                string description = shortcutNode.Attributes["Description"]?.Value;

                // Walks up from the shortcut to its owning Application so that each shortcut gets
                // that application's Executable, Id and alias. Missing attributes become empty
                // strings.
                XmlNode applicationNode = shortcutNode.SelectSingleNode("ancestor::default:Application", namespaceManager);

                string executable = applicationNode?.Attributes["Executable"]?.Value ?? string.Empty;

                string applicationId = applicationNode?.Attributes["Id"]?.Value ?? string.Empty;

                // Takes the first execution alias declared under the same application, or an empty
                // string when there is none.
                string executionAliasPath = applicationNode.SelectSingleNode(".//default:Extensions/uap3:Extension[@Category='windows.appExecutionAlias']" + "/uap3:AppExecutionAlias/desktop:ExecutionAlias", namespaceManager)
                    ?.Attributes["Alias"]?.Value ?? string.Empty;

                // A shortcut without an Icon or a File attribute is dropped instead of being
                // returned with nulls. Description may still be null.
                if (!string.IsNullOrEmpty(icon) && !string.IsNullOrEmpty(shortcutFileName))
                {
                    WindowsShortcutExtension windowsShortcutExtension = new(executable, applicationId, icon, shortcutFileName, description, executionAliasPath, this.packageInstallLocation);
                    windowsShortcutExtensionsList.Add(windowsShortcutExtension);
                }
            }

            // The list is returned ordered by the shortcut File value rather than by manifest
            // order.
            return windowsShortcutExtensionsList.OrderBy(x => x.File); ;
        }

        public IEnumerable<AppxApplicationEntry> GetApplicationEntries()
        {
            // This method is an iterator, so the query runs on first enumeration, and it runs
            // again for each new enumeration.
            var applicationNodes = this.document.SelectNodes("//default:Application[not(uap:VisualElements/@AppListEntry='none')]", namespaceManager);

            foreach (XmlNode applicationNode in applicationNodes)
            {
                string applicationId = applicationNode.Attributes["Id"]?.Value ?? string.Empty;

                string executable = applicationNode.Attributes["Executable"]?.Value ?? string.Empty;

                string description = applicationNode.Attributes["Description"]?.Value ?? string.Empty;

                string executionAliasPath = applicationNode.SelectSingleNode(".//default:Extensions/uap3:Extension[@Category='windows.appExecutionAlias']" + "/uap3:AppExecutionAlias/desktop:ExecutionAlias", namespaceManager)
                    ?.Attributes["Alias"]?.Value ?? string.Empty;

                // Each listed application yields exactly one entry, with every missing attribute
                // or alias given as an empty string rather than null.
                yield return new AppxApplicationEntry(applicationId, executable, description, executionAliasPath);
            }
        }

        public bool TryGetServiceHostProtocolName(out string protocolName)
        {
            bool isProtocolNameObtained = false;

            protocolName = null;

            // The path is absolute, so only an Application with Id 'ServiceHost' directly under
            // Package/Applications is considered. The node selected is the Name attribute itself,
            // which makes its InnerText the protocol name. When several protocols match, the first
            // in document order is used.
            var protocolNameNode = this.document.SelectSingleNode("/default:Package/default:Applications" + "/default:Application[@Id='ServiceHost']" + "/default:Extensions/uap:Extension[@Category='windows.protocol']" + "/uap:Protocol/@Name", this.namespaceManager);

            // When no such attribute exists, the method returns false and protocolName stays null.
            // An empty Name still returns true with an empty string.
            if (protocolNameNode != null)
            {
                protocolName = protocolNameNode.InnerText;
                isProtocolNameObtained = true;
            }

            return isProtocolNameObtained;
        }
    }
}
