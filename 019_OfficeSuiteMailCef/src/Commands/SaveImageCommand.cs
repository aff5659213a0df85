/*
 * Saves an image referenced in the HTML view to a file the user chooses. ExecuteInternal
 * classifies the address as a data URL or an http/https link and derives a MIME type, then an
 * extension from it. It shows the save dialog with the image filters and fetches the bytes only
 * after a path is chosen: links are downloaded and data URLs are decoded. SaveImage re-encodes the
 * data in the format named by the target extension, or writes the raw bytes when the data cannot
 * be loaded as an image. Failures are logged instead of thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef.Interfaces;
using QuareFen.Utils;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class SaveImageCommand : ICommand
    {
        protected readonly ILogger logger;

        private readonly HtmlView htmlViewer;

        /// <summary>
        /// This class's classification yields None, Base64 or Link. GetImageResourceType and
        /// GetImageData are virtual, and GetImageData returns null for every other type.
        /// </summary>
        protected enum ImageResourceType
        {
            None,
            Cid,
            Link,
            Base64
        }

        public SaveImageCommand(
            ILogger logger,
            HtmlView htmlViewer)
        {
            this.logger = logger;
            this.htmlViewer = htmlViewer;
        }

        public event EventHandler CanExecuteChanged;

        internal void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only absolute http and https addresses qualify; a file or ftp address falls through to
        /// None.
        /// </summary>
        private bool IsUri(string imagePath)
        {
            Uri uriResult;
            return Uri.TryCreate(imagePath, UriKind.Absolute, out uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// A case-sensitive prefix test that matches any data URL, whether base64 or not. The MIME
        /// regex makes the stricter check.
        /// </summary>
        protected bool ContainsBase64Header(string imagePath)
        {
            return imagePath.StartsWith("data:");
        }

        protected virtual (ImageResourceType RecourceType, string MimeType) GetImageResourceType(string imageAddress)
        {
            ImageResourceType type = ImageResourceType.None;
            string mimeType = null;

            // Data URLs are tested first. A None result leaves the MIME type null.
            if (ContainsBase64Header(imageAddress))
            {
                type = ImageResourceType.Base64;
                mimeType = GetBase64MimeType(imageAddress);
            }
            else if (IsUri(imageAddress))
            {
                type = ImageResourceType.Link;
                mimeType = GetUriMimeType(imageAddress);
            }

            return (type, mimeType);
        }

        private async Task<Stream> GetUriStreamAsync(string imageAddress)
        {
            Stream image = null;
            // The whole response is buffered in memory before the client is disposed, so the
            // returned stream outlives the WebClient. Download errors propagate to the caller.
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                image = new MemoryStream(await client.DownloadDataTaskAsync(imageAddress));
            }

            return image;
        }

        private string GetUriMimeType(string imageAddress)
        {
            // Only the extension of the URL's path counts, so a query string is ignored. For
            // example, a path ending in /photo.jpg followed by ?w=200 gives .jpg.
            return MediaTypeUtils.GetMimeTypeFromExtension(Path.GetExtension(new Uri(imageAddress).AbsolutePath));
        }

        private string GetBase64MimeType(string imageAddress)
        {
            string mimeType = null;

            // The pattern is anchored and case-insensitive. Only png, tiff, jpg, jpeg, gif and bmp
            // types with a pure base64 payload match, so whitespace in the payload or a type such
            // as image/webp yields null. For example, data:image/gif;base64,AAAA gives image/gif.
            const string imageDataUrlPattern = @"^data\:(?<type>image\/(png|tiff|jpg|jpeg|gif|bmp));base64,(?<data>[A-Z0-9\+\/\=]+)$";
            Regex regex = new Regex(imageDataUrlPattern,
                RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
            Match match = regex.Match(imageAddress);
            if (match.Success)
            {
                mimeType = match.Groups["type"].Value;
            }

            return mimeType;
        }

        private Stream GetBase64Stream(string imageAddress)
        {
            Stream image = null;

            if (!String.IsNullOrEmpty(imageAddress))
            {
                // Everything after the first comma is the payload. Without a comma, the whole
                // string is decoded.
                int commaIndex = imageAddress.IndexOf(",");
                if (commaIndex > -1)
                {
                    imageAddress = imageAddress.Substring(commaIndex + 1);
                }

                // A payload whose length is not a multiple of 4, say 7 characters, returns null
                // instead of throwing. An 8-character payload is decoded, but invalid characters
                // can still make FromBase64String throw.
                if (imageAddress.Length % 4 == 0) // Is valid base64 string
                {
                    byte[] base64ImageData = Convert.FromBase64String(imageAddress);
                    image = new MemoryStream(base64ImageData);
                }
            }

            return image;
        }

        protected virtual async Task<Stream> GetImageData(string imageAddress, ImageResourceType imageResourceType)
        {
            Stream imageData = null;
            // Any other type, including Cid, returns null, which the caller treats as nothing to
            // save.
            if (imageResourceType == ImageResourceType.Link)
            {
                imageData = await GetUriStreamAsync(imageAddress);
            }
            else if (imageResourceType == ImageResourceType.Base64)
            {
                imageData = GetBase64Stream(imageAddress);
            }

            return imageData;
        }

        public bool CanExecute(object parameter)
        {
            // Any non-empty string enables the command; the address is not checked until
            // execution.
            return !string.IsNullOrEmpty(parameter as string);
        }

        private void SaveImage(string filePath, Stream imageData)
        {
            try
            {
                // Loading the data as an image checks that it really is image data.
                // If it's bogus or an unrecognized image format, an exception is thrown.
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(imageData))
                {
                    string extension = Path.GetExtension(filePath);
                    // The existing file is removed first so the re-encoded image replaces it.
                    File.Delete(filePath);
                    // Extensions are matched case-sensitively, so .PNG, .jpeg or .tiff reach the
                    // default branch, which logs a warning and saves without an explicit format.
                    switch (extension)
                    {
                        case ".png":
                            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                            break;
                        case ".jpg":
                            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                            break;
                        case ".gif":
                            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Gif);
                            break;
                        case ".tif":
                            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Tiff);
                            break;
                        case ".bmp":
                            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Bmp);
                            break;
                        default:
                            logger.LogWarn($"Unrecognized extension {extension}");
                            image.Save(filePath);
                            break;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                logger.LogError("Unrecognized image format. Failed to save image by loading it in memory. Attempting to save it as raw data");
                // Loading may have consumed the stream, so it is rewound when possible before the
                // raw bytes are copied. File.Create creates the target or truncates an existing
                // one.
                if (imageData.CanSeek)
                {
                    imageData.Seek(0, SeekOrigin.Begin);
                }
                using (FileStream fileStream = System.IO.File.Create(filePath))
                {
                    imageData.CopyTo(fileStream);
                }
            }
        }

        public async Task ExecuteInternal(string imageAddress)
        {
            try
            {
                // Without a dialog service or an address, the method returns without doing
                // anything.
                IHtmlViewerDialogService dialogService = htmlViewer?.GetHtmlViewerDialogService();
                if (imageAddress != null && dialogService != null)
                {
                    (ImageResourceType resourceType, string mimeType) = GetImageResourceType(imageAddress);
                    // Only links get a suggested name, taken from the last segment of the full
                    // address. Data URLs leave the name null.
                    string suggestedFileName = resourceType == ImageResourceType.Link ? Path.GetFileName(imageAddress) : null;
                    // Fix for 569153
                    if (suggestedFileName != null)
                    {
                        // A name containing any invalid file-name character, such as the '?' of a
                        // query string on Windows, is replaced by "image".
                        char[] invalidChars = Path.GetInvalidFileNameChars();
                        if (suggestedFileName.Any((char c) => invalidChars.Contains(c)))
                        {
                            suggestedFileName = "image";
                        }
                    }

                    string extension = null;
                    // If no extension is found for the MIME type, no dialog is shown and nothing
                    // is saved.
                    if (MediaTypeUtils.TryGetExtensionFromMimeType(mimeType, out extension))
                    {
                        FileExtensions images = FileExtensions.Images;
                        // A zero-based position p becomes the one-based filter index p+1. A result
                        // below 1 passes null instead.
                        int? filterIndex = images.IndexOf(extension) + 1;
                        string path = dialogService.SaveFileDialog(suggestedFileName, images, filterIndex >= 1 ? filterIndex : null);
                        // A null path ends the command before any download or decoding.
                        if (path != null)
                        {
                            try
                            {
                                // The stream is disposed after SaveImage returns. Errors from
                                // downloading, decoding or writing are logged here and not
                                // rethrown.
                                using (Stream imageData = await GetImageData(imageAddress, resourceType))
                                {
                                    // null is result for Cid
                                    if (imageData != null)
                                    {
                                        SaveImage(path, imageData);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.LogError("Failed to save image");
                                logger.LogError(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
        }

        public void Execute(object parameter)
        {
            // Non-string parameters are converted with ToString, and null stays null, so a null
            // parameter does nothing. ExecuteInternal runs without being awaited, and its task is
            // handed to Forget with the logger.
            ExecuteInternal(parameter?.ToString()).Forget(logger);
        }
    }
}
