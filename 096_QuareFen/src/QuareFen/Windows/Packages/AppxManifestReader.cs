/*
 * Reads AppxManifest.xml from a package and turns each package-dependency and external-dependency
 * element found anywhere in it into an AppxManifestDependency. Read selects the elements and
 * ConvertPackageDependencyXmlElement maps each one, filling absent or unparsable attributes with
 * defaults instead of failing.
 */
using NativeWrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace QuareFen.Windows.Packages;

public class AppxManifestReader : IAppxManifestReader
{
    private const string AppxManifestFilePath = "AppxManifest.xml";
    private readonly IAsyncXDocumentLoader asyncXDocumentLoader;

    private readonly XNamespace win32dependencies =
        (XNamespace)"http://schemas.microsoft.com/appx/manifest/externaldependencies";

    private readonly XNamespace uap6namespace =
        (XNamespace)"http://schemas.microsoft.com/appx/manifest/uap/windows10/6";

    public AppxManifestReader(IAsyncXDocumentLoader asyncXDocumentLoader)
    {
        this.asyncXDocumentLoader = asyncXDocumentLoader;
    }

    public async Task<List<AppxManifestDependency>> Read(IAppxPackageReader reader, CancellationToken cancellationToken)
    {
        using (var xmlStreamHandle = reader.ReadFile(AppxManifestFilePath))
        {
            // PackageDependency is matched by local name in any namespace, while
            // ExternalDependency must be in the externaldependencies namespace; the results keep
            // document order.
            return (await asyncXDocumentLoader.LoadAsync(xmlStreamHandle.Content, cancellationToken)).Descendants()
                .Where(e => e.Name.LocalName == "PackageDependency" || e.Name == win32dependencies + "ExternalDependency")
                .Select(ConvertPackageDependencyXmlElement).ToList();
        }
    }

    private AppxManifestDependency ConvertPackageDependencyXmlElement(XElement element)
    {
        DependencyType dependencyType;
        if (element.Name.LocalName == "PackageDependency")
        {
            dependencyType = DependencyType.PackageDependency;
        }
        else if (element.Name == win32dependencies + "ExternalDependency")
        {
            dependencyType = DependencyType.ExternalDependency;
        }
        else
        {
            throw new InvalidOperationException($"Unsupported element: {element.Name}");
        }

        // Package dependencies carry Optional in the uap6 namespace and external ones carry it
        // unqualified; a missing or non-boolean value leaves isOptional false.
        bool.TryParse((string)element.Attribute(dependencyType == DependencyType.PackageDependency
            ? uap6namespace + "Optional"
            : "Optional"), out var isOptional);
        var name = (string)element.Attribute("Name") ?? string.Empty;
        // A missing or malformed MinVersion becomes new Version(), which is 0.0, and a missing
        // Name or Publisher becomes an empty string.
        var minVersion = Version.TryParse((string)element.Attribute("MinVersion"), out var parsedVersion)
            ? parsedVersion
            : new Version();
        var publisher = (string)element.Attribute("Publisher") ?? string.Empty;

        return new AppxManifestDependency(dependencyType, name, publisher, isOptional, minVersion);
    }
}
