using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuareFen.Wpf.ResourceResolution
{
    /// <summary>
    /// Finds the suite's images among the resources of its assemblies: "Images/NAME.EXT" under the
    /// pack URI of the library, then under those that SetAdditionalAssemblies adds.
    /// </summary>
    public static class DpiAwareImageTools
    {
        private static readonly List<string> imageUriStrings = new List<string>();

        /// <summary>The assembly whose images the designer shows; the library's when none is set.</summary>
        public static string DesignTimeURI { get; set; }

        public static void SetAdditionalAssemblies(IEnumerable<string> additionalImageUriStrings)
        {
            foreach (string uriString in additionalImageUriStrings)
            {
                if (!imageUriStrings.Contains(uriString))
                {
                    imageUriStrings.Add(uriString);
                }
            }
        }

        /// <summary>The pack URI of the image, or null when no assembly holds it.</summary>
        public static Uri GetImageSourceUri(string imageName, string extension)
        {
            foreach (string baseUri in GetImageUriStrings())
            {
                var uri = new Uri(baseUri + "/Images/" + imageName + "." + extension, UriKind.Absolute);
                if (Exists(uri))
                {
                    return uri;
                }
            }

            return null;
        }

        /// <summary>The image, or null when no assembly holds it.</summary>
        public static BitmapImage LoadImage(string imageName, string extension = "png")
        {
            Uri uri = GetImageSourceUri(imageName, extension);
            if (uri == null)
            {
                return null;
            }

            var image = new BitmapImage(uri);
            image.Freeze();
            return image;
        }

        /// <summary>Loads "NAME.EXT" as LoadImage loads NAME with EXT.</summary>
        public static BitmapImage LoadImageWithExtension(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            return LoadImage(Path.GetFileNameWithoutExtension(fileName), string.IsNullOrEmpty(extension) ? "png" : extension.Substring(1));
        }

        private static IEnumerable<string> GetImageUriStrings()
        {
            string assemblyName = string.IsNullOrEmpty(DesignTimeURI) ? typeof(DpiAwareImageTools).Assembly.GetName().Name : DesignTimeURI;
            yield return "pack://application:,,,/" + assemblyName + ";component";
            foreach (string uriString in imageUriStrings)
            {
                yield return uriString.TrimEnd('/');
            }
        }

        private static bool Exists(Uri uri)
        {
            try
            {
                using (Stream stream = Application.GetResourceStream(uri)?.Stream)
                {
                    return stream != null;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
