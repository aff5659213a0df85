using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace MiraLor
{
    /// <summary>
    /// The image look-up under the name that the older callers use: it hands on to
    /// QuareFen.Wpf.ResourceResolution.DpiAwareImageTools, and takes the assemblies to search as
    /// their names with the pack URI of each.
    /// </summary>
    public static class DpiAwareImageTools
    {
        public static string DesignTimeURI
        {
            get => QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.DesignTimeURI;
            set => QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.DesignTimeURI = value;
        }

        public static void SetAdditionalAssemblies(IEnumerable<string> imageUriStrings) =>
            QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.SetAdditionalAssemblies(imageUriStrings);

        public static void SetAdditionalAssemblies(IDictionary<string, string> imageUriStringsByAssembly) =>
            QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.SetAdditionalAssemblies(imageUriStringsByAssembly.Values);

        public static Uri GetImageSourceUri(string imageName, string extension) =>
            QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.GetImageSourceUri(imageName, extension);

        public static BitmapImage LoadImage(string imageName, string extension = "png") =>
            QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.LoadImage(imageName, extension);

        public static BitmapImage LoadImageWithExtension(string fileName) =>
            QuareFen.Wpf.ResourceResolution.DpiAwareImageTools.LoadImageWithExtension(fileName);
    }
}
