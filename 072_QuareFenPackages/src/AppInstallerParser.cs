/*
 * Parses an App Installer XML document from a stream into an AppInstaller built from the root's
 * Version and Uri attributes, an optional MainPackage and MainBundle child, and the Package
 * children under OptionalPackages and Dependencies. Elements are matched by local name only, so
 * any XML namespace on them is ignored. Each reader starts from the root on its own, so their call
 * order doesn't matter. Every element that is read needs a Uri attribute holding an absolute URI,
 * or new Uri throws UriFormatException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using QuareFen.Packages;

namespace QuareFen.Packages
{
    internal class AppInstallerParser
    {
        public AppInstaller Parse(Stream stream)
        {
            // Load reads the whole stream up front, so malformed XML throws XmlException before
            // any field is read.
            XDocument appinstalerXDocument = XDocument.Load(stream);

            Version version = ReadVersion(appinstalerXDocument.Root);
            // This is the root element's own Uri, not the MainPackage child's, and it becomes the
            // AppInstaller's first argument.
            var MainPackageUriStr = this.ReadElementAttributeOrEmptyString(appinstalerXDocument.Root, "Uri");
            // MainPackage and MainBundle are looked up independently, so either, both or neither
            // may be null.
            var mainPackage = this.ReadMainPackage(appinstalerXDocument.Root);
            var mainBundle = this.ReadMainBundle(appinstalerXDocument.Root);
            var optionalPackages = this.ReadOptionalPackages(appinstalerXDocument.Root);
            var dependencyPackages = this.ReadDependencyPackages(appinstalerXDocument.Root);

            return new AppInstaller(
                new Uri(MainPackageUriStr),
                version,
                mainPackage,
                mainBundle,
                optionalPackages,
                dependencyPackages);
        }

        private IEnumerable<OptionalPackage> ReadOptionalPackages(XElement root)
        {
            // Only the first OptionalPackages child is used, and a null root falls through ?. to
            // the empty result.
            var optionalPackagesElement = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "OptionalPackages");

            if (optionalPackagesElement == null)
            {
                return Enumerable.Empty<OptionalPackage>();
            }

            // ToArray runs the reads at once, so a bad Uri or Version throws here rather than
            // later when the caller enumerates.
            var optionalPackages = optionalPackagesElement.Elements()
                .Where(e => e.Name.LocalName == "Package")
                .Select(this.ReadOptionalPackage)
                .ToArray();

            return optionalPackages;
        }

        private OptionalPackage ReadOptionalPackage(XElement element)
        {
            var uriStr = this.ReadElementAttributeOrEmptyString(element, "Uri");
            var name = this.ReadElementAttributeOrEmptyString(element, "Name");
            var publisher = this.ReadElementAttributeOrEmptyString(element, "Publisher");
            Version version = ReadVersion(element);

            return new OptionalPackage(name, publisher, new Uri(uriStr), version);
        }

        private MainPackage? ReadMainPackage(XElement xelement)
        {
            // The ?. operator turns a null element into a null result instead of an exception.
            var mainPackageElement = xelement?.Elements().FirstOrDefault(e => e.Name.LocalName == "MainPackage");

            MainPackage? mainPackage = null;

            if (mainPackageElement != null)
            {
                var uriStr = this.ReadElementAttributeOrEmptyString(mainPackageElement, "Uri");
                var name = this.ReadElementAttributeOrEmptyString(mainPackageElement, "Name");
                var publisher = this.ReadElementAttributeOrEmptyString(mainPackageElement, "Publisher");
                Version version = ReadVersion(mainPackageElement);
                mainPackage = new MainPackage(name, publisher, new Uri(uriStr), version);
            }

            return mainPackage;
        }

        private MainBundle? ReadMainBundle(XElement xelement)
        {
            var mainBundleElement = xelement?.Elements().FirstOrDefault(e => e.Name.LocalName == "MainBundle");

            MainBundle? mainBundle = null;

            if (mainBundleElement != null)
            {
                var uriStr = this.ReadElementAttributeOrEmptyString(mainBundleElement, "Uri");
                var name = this.ReadElementAttributeOrEmptyString(mainBundleElement, "Name");
                var publisher = this.ReadElementAttributeOrEmptyString(mainBundleElement, "Publisher");
                Version version = ReadVersion(mainBundleElement);
                mainBundle = new MainBundle(name, publisher, new Uri(uriStr), version);
            }

            return mainBundle;
        }

        private IEnumerable<DependencyPackage> ReadDependencyPackages(XElement root)
        {
            var dependenciesElement = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "Dependencies");

            if (dependenciesElement == null)
            {
                return Enumerable.Empty<DependencyPackage>();
            }

            // Only direct Package children are read, and children with any other name are skipped.
            var dependencyPackages = dependenciesElement.Elements()
                                            .Where(e => e.Name.LocalName == "Package")
                                            .Select(this.ReadDependencyPackage)
                                            .ToArray();
            return dependencyPackages;
        }

        private DependencyPackage ReadDependencyPackage(XElement element)
        {
            var uriStr = this.ReadElementAttributeOrEmptyString(element, "Uri");
            var name = this.ReadElementAttributeOrEmptyString(element, "Name");
            var publisher = this.ReadElementAttributeOrEmptyString(element, "Publisher");
            // The architecture is kept as the raw attribute text and is empty when the attribute
            // is absent.
            var procArch = this.ReadElementAttributeOrEmptyString(element, "ProcessorArchitecture");

            Version version = ReadVersion(element);

            return new DependencyPackage(name, publisher, procArch, new Uri(uriStr), version);
        }

        private string ReadElementAttributeOrEmptyString(XElement xelement, string attributeName)
        {
            // The name has no namespace, so an attribute in a namespace is not found and yields an
            // empty string.
            return xelement.Attribute(attributeName)?.Value ?? string.Empty;
        }

        private Version ReadVersion(XElement? element)
        {
            var versionStr = element?.Attribute("Version")?.Value;

            // Version.Parse needs two to four numeric parts: "1.2" works, but "1" or "1.x" throws.
            return versionStr is not null ? Version.Parse(versionStr) : new Version();
        }
    }
}
