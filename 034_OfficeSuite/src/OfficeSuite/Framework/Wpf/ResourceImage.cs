/*
 * Builds pack URIs for image resources under a fixed folder, optionally in a named assembly, and
 * decorates file names with a DPI suffix. CreateImageUri first decorates the name through
 * GetDecoratedFilename and then fills one of two pack URI templates.
 */
using System;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// WPF resource to image path mapping
    /// </summary>
    public class ResourceImage
    {
        private const string smallDecoration = "@0.8x";
        private const string mediumDecoration = "@1x";
        private const string largeDecoration = "@1.2x";
        private const string xtraLargeDecoration = "@1.6x";
        private const string dpiAwareImageTemplate = "{0}{1}{2}";
        private const string imageFileExtension = ".png";
        private const string resourceUriTemplateWithAssemblyName = "pack://application:,,,/{0};component/{1}/{2}";
        private const string resourceUriTemplateWithoutAssemblyName = "pack://application:,,,/;component/{1}/{2}";

        private readonly string imageResourcePath;

        public ResourceImage(string imageResourcePath)
        {
            this.imageResourcePath = imageResourcePath;
        }

        public Uri CreateImageUri(string resourceName, string assemblyName = null,
            DpiScaleFactor scaleFactor = DpiScaleFactor.None, string imageExtension = imageFileExtension)
        {
            resourceName = GetDecoratedFilename(resourceName, scaleFactor, imageExtension);
            string uri = string.Empty;

            if (!string.IsNullOrEmpty(assemblyName))
            {
                uri = string.Format(resourceUriTemplateWithAssemblyName, assemblyName, imageResourcePath, resourceName);
            }
            else
            {
                uri = string.Format(resourceUriTemplateWithoutAssemblyName, string.Empty, imageResourcePath, resourceName);
            }

            return new Uri(uri, UriKind.Absolute);
        }

        private string GetDecoratedFilename(string resourceName, DpiScaleFactor scaleFactor, string filenameExtension = imageFileExtension)
        {
            string originalResourceName = resourceName;
            if (scaleFactor != DpiScaleFactor.None)
            {
                string scaleFactorTemplate = string.Empty;

                if (scaleFactor == DpiScaleFactor.Small)
                {
                    scaleFactorTemplate = smallDecoration;
                }
                else if (scaleFactor == DpiScaleFactor.Medium)
                {
                    scaleFactorTemplate = mediumDecoration;
                }
                else if (scaleFactor == DpiScaleFactor.Large)
                {
                    scaleFactorTemplate = largeDecoration;
                }
                else if (scaleFactor == DpiScaleFactor.ExtraLarge)
                {
                    scaleFactorTemplate = xtraLargeDecoration;
                }

                // The name, suffix and extension are joined directly. Any extension already in
                // resourceName stays in front of the suffix.
                resourceName = string.Format(dpiAwareImageTemplate, originalResourceName, scaleFactorTemplate, filenameExtension);

            }

            return resourceName;
        }



    }
}
