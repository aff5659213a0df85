/*
 * Builds image URIs for named resources from the configured path and assembly name, scaled by the
 * current display scale factor.
 */
using System;

namespace GalreRex.Mail.Wpf.Core
{
    public class ResourceUriResolver : MiraLor.IResourceUriResolver
    {
        public string ResourcesPath { get; set; }
        public string ResourceAssemblyName { get; set; }

        public Uri Resolve(string resourceName, string resourceExtension)
        {
            // Normalizes the extension: null or empty becomes ".png", "svg" becomes ".svg", and
            // ".svg" is kept as given.
            if (string.IsNullOrEmpty(resourceExtension))
            {
                resourceExtension = ".png";
            }
            else if(!resourceExtension.StartsWith("."))
            {
                resourceExtension = "." + resourceExtension;
            }

            var resourceImage = new Framework.Wpf.ResourceImage(ResourcesPath);
            return resourceImage.CreateImageUri(resourceName, ResourceAssemblyName, GalreRex.Framework.Wpf.DisplaySettings.ScaleFactor, resourceExtension);
        }
    }
}
