/*
 * Turns an App Installer XML document into an AppInstaller record. It reads the root's Uri and
 * Version, an optional MainPackage and MainBundle, and the Package children of OptionalPackages
 * and Dependencies. Elements are matched by local name only, so any XML namespace is accepted, and
 * only direct children of the element being read are examined. Missing attributes become empty
 * strings and a missing Version becomes 0.0, but an empty Uri still fails when it is turned into a
 * Uri.
 */
using System.IO;
using System.Xml.Linq;

namespace QuareFen.Windows.Packages
{
	internal class AppInstallerParser
	{
		public AppInstaller Parse(Stream stream)
		{
			XDocument document = XDocument.Load(stream);
			var version = ReadVersion(document.Root);
			var uri = ReadElementAttributeOrEmptyString(document.Root, "Uri");
			var mainPackage = ReadMainPackage(document.Root);
			var mainBundle = ReadMainBundle(document.Root);
			var optionalPackages = ReadOptionalPackages(document.Root);
			var dependencyPackages = ReadDependencyPackages(document.Root);

			// new Uri(string.Empty) throws UriFormatException, so a root without a Uri attribute
			// makes the whole parse fail.
			return new AppInstaller(new Uri(uri), version, mainPackage, mainBundle, optionalPackages,
				dependencyPackages);
		}

		private IEnumerable<OptionalPackage> ReadOptionalPackages(XElement? root)
		{
			// Only the first OptionalPackages element is read; any others are ignored.
			var optionalPackagesElement = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "OptionalPackages");
			if (optionalPackagesElement == null)
			{
				return Enumerable.Empty<OptionalPackage>();
			}

			// ToArray runs every package read at once, so a bad Uri or Version in any package
			// throws here rather than later, when the caller enumerates the result.
			var optionalPackages = optionalPackagesElement.Elements()
				.Where(e => e.Name.LocalName == "Package")
				.Select(ReadOptionalPackage)
				.ToArray();

			return optionalPackages;
		}

		private OptionalPackage ReadOptionalPackage(XElement element)
		{
			var uri = ReadElementAttributeOrEmptyString(element, "Uri");
			var name = ReadElementAttributeOrEmptyString(element, "Name");
			var publisher = ReadElementAttributeOrEmptyString(element, "Publisher");
			var version = ReadVersion(element);

			return new OptionalPackage(name, publisher, new Uri(uri), version);
		}

		private MainPackage? ReadMainPackage(XElement? xelement)
		{
			// Returns null when there is no MainPackage child; if there are several, the first one
			// wins.
			var mainPackageElement = xelement?.Elements().FirstOrDefault(e => e.Name.LocalName == "MainPackage");
			MainPackage? mainPackage = null;
			if (mainPackageElement != null)
			{
				var uri = ReadElementAttributeOrEmptyString(mainPackageElement, "Uri");
				var name = ReadElementAttributeOrEmptyString(mainPackageElement, "Name");
				var publisher = ReadElementAttributeOrEmptyString(mainPackageElement, "Publisher");
				var version = ReadVersion(mainPackageElement);

				mainPackage = new MainPackage(name, publisher, new Uri(uri), version);
			}

			return mainPackage;
		}

		private MainBundle? ReadMainBundle(XElement? xelement)
		{
			var mainBundleElement = xelement?.Elements().FirstOrDefault(e => e.Name.LocalName == "MainBundle");
			MainBundle? mainBundle = null;
			if (mainBundleElement != null)
			{
				var uri = ReadElementAttributeOrEmptyString(mainBundleElement, "Uri");
				var name = ReadElementAttributeOrEmptyString(mainBundleElement, "Name");
				var publisher = ReadElementAttributeOrEmptyString(mainBundleElement, "Publisher");
				var version = ReadVersion(mainBundleElement);

				mainBundle = new MainBundle(name, publisher, new Uri(uri), version);
			}

			return mainBundle;
		}

		private IEnumerable<DependencyPackage> ReadDependencyPackages(XElement? root)
		{
			// Same pattern as the optional packages, applied to the Dependencies element; if it is
			// missing, an empty sequence is returned.
			var mainPackageElement = root?.Elements().FirstOrDefault(e => e.Name.LocalName == "Dependencies");
			if (mainPackageElement == null)
			{
				return Enumerable.Empty<DependencyPackage>();
			}

			var dependencyPackages = mainPackageElement.Elements()
				.Where(e => e.Name.LocalName == "Package")
				.Select(ReadDependencyPackage)
				.ToArray();

			return dependencyPackages;
		}

		private DependencyPackage ReadDependencyPackage(XElement element)
		{
			var uri = ReadElementAttributeOrEmptyString(element, "Uri");
			var name = ReadElementAttributeOrEmptyString(element, "Name");
			var publisher = ReadElementAttributeOrEmptyString(element, "Publisher");
			var processorArchitecture = ReadElementAttributeOrEmptyString(element, "ProcessorArchitecture");
			var version = ReadVersion(element);

			return new DependencyPackage(name, publisher, processorArchitecture, new Uri(uri), version);
		}

		private string ReadElementAttributeOrEmptyString(XElement xelement, string attributeName)
		{
			return xelement.Attribute(attributeName)?.Value ?? string.Empty;
		}

		private Version ReadVersion(XElement? element)
		{
			var versionAttributeName = element?.Attribute("Version")?.Value;

			return versionAttributeName != null ? Version.Parse(versionAttributeName) : new Version();
		}
	}
}
