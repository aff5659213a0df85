using GalreRex.Framework.Wpf;
using OfficeSuite.Framework.Wpf;
using MiraLor;
using System;

namespace GalreRex.Mail.Wpf.Core
{
    public class ResourceUriResolver : IResourceUriResolver
    {
        /// <summary>
        /// Gets or sets the resources image path.
        /// </summary>
        /// <value>The resources image path.</value>
        public string ResourcesPath { get; set; }

        /// <summary>
        /// Gets or sets the name of the resource assembly.
        /// </summary>
        /// <value>
        /// The name of the resource assembly.
        /// </value>
        public string ResourceAssemblyName { get; set; }

        /// <summary>
        /// Resolves the specific resource into valid Uri
        /// </summary>
        /// <param name="resourceName">The resource name</param>
        /// <param name="resourceExtension">The resource extension</param>
        /// <returns>Uri</returns>
        public Uri Resolve(string resourceName, string resourceExtension)
        {
            if (string.IsNullOrEmpty(resourceExtension))
                resourceExtension = ".png";
            else if (!resourceExtension.StartsWith("."))
                resourceExtension = "." + resourceExtension;

            // The current display scale factor is passed so the image variant can match the screen
            // scale.
            return new ResourceImage(this.ResourcesPath).CreateImageUri(resourceName, this.ResourceAssemblyName, DisplaySettings.ScaleFactor, resourceExtension);
        }
    }
}
