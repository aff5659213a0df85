/*
 * Parses the bundle manifest inside a package archive and returns the file name and resource id of
 * each resource package that declares at least one language. It reads
 * AppxMetadata/AppxBundleManifest.xml through the given reader and takes the XML namespace from
 * the root element, so the lookups below use whatever namespace the manifest declares. Package
 * elements are filtered in two passes: first by type and language, then by the presence of both
 * required attributes.
 */
using NativeWrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace QuareFen.Windows.Packages;

public class AppxBundleManifestReader : IAppxBundleManifestReader
{
    private const string appxBundleManifestFilePath = "AppxMetadata/AppxBundleManifest.xml";
    private readonly IAsyncXDocumentLoader asyncXDocumentLoader;

    public AppxBundleManifestReader(IAsyncXDocumentLoader asyncXDocumentLoader)
    {
        this.asyncXDocumentLoader = asyncXDocumentLoader;
    }

    public async Task<List<ResourcePackageInfo>> ReadAsync(IAppxPackageReader reader,
        CancellationToken cancellationToken)
    {
        using (var xmlStreamHandle = reader.ReadFile(appxBundleManifestFilePath))
        {
            var xmlDocument = await asyncXDocumentLoader.LoadAsync(xmlStreamHandle.Content, cancellationToken);
            var bundleNamespace = xmlDocument.Root.Name.Namespace;

            // Validate document structure
            if (xmlDocument.Root == null || xmlDocument.Root.Name != bundleNamespace + "Bundle")
            {
                throw new InvalidOperationException(
                    "The provided XML is not a valid Bundle manifest. Missing root <Bundle> element.");
            }

            // Locate Packages section
            var packagesElement = xmlDocument.Root.Element(bundleNamespace + "Packages");
            // A manifest without a Packages element yields an empty list rather than an error, so
            // a caller searching it finds nothing.
            if (packagesElement == null)
            {
                // Return an empty list
                return new List<ResourcePackageInfo>();
            }

            // Find resource packages that contain language resources.
            return packagesElement.Elements(bundleNamespace + "Package")
                .Where(pkg =>
                {
                    // Only consider resource packages (Type = "resource")
                    if ((string)pkg.Attribute("Type") == "resource")
                    {
                        var resources = pkg.Element(bundleNamespace + "Resources");
                        if (resources == null)
                        {
                            return false;
                        }

                        // Check that at least one <Resource> with a Language attribute exists.
                        return resources.Elements(bundleNamespace + "Resource").Any(res =>
                            !string.IsNullOrEmpty((string)res.Attribute("Language")));
                    }

                    // Any package whose Type is not exactly 'resource' is excluded here, because
                    // the comparison is case-sensitive and a missing attribute casts to null.
                    return false;
                })
                .Select(pkg =>
                {
                    var fileName = (string)pkg.Attribute("FileName");
                    var resourceId = (string)pkg.Attribute("ResourceId");
                    // A package missing FileName or ResourceId maps to null and is dropped by the
                    // following Where, so it never reaches callers that look up by ResourceId.
                    if (fileName == null || resourceId == null)
                    {
                        return null;
                    }

                    return new ResourcePackageInfo(fileName, resourceId);
                })
                .Where(info => info != null)
                .ToList();
        }
    }
}
