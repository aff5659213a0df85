/*
 * Wraps one mail composition part for display in an attachment list. It derives a file name,
 * generating "unnamed_" plus a sequence number and a MIME-based extension when the part has none.
 * It also builds a decorated name with a readable size, an icon from the file type with a shared
 * generic fallback image, and search-highlight data over the name. Setting Size always rebuilds
 * the decorated name, and Icon is computed once on first read and then cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Infrastructure;
using OfficeSuite.Mail.Core;
using MailComposition = OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Media;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Mvvm;
using MediaTypeUtils = OfficeSuite.Organizer.Media.MediaTypeUtils;
using SearchKeywordsUtils = OfficeSuite.Mail.Core.SearchKeywordsUtils;
using HighlightMatches = OfficeSuite.Framework.Wpf.Models.HighlightMatches;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailAttachmentViewModel : BindableBase, ISelectable
    {
        private readonly ILogger logger;
        private readonly IImageLoader imageLoader;
        /// <summary>
        /// With sequence value 7 this yields "unnamed_007"; values above 999 just print more
        /// digits, e.g. 1234 gives "unnamed_1234".
        /// </summary>
        private const string unnamedAttachmentTemplate = "unnamed_{0:000}";
        /// <summary>
        /// Static and shared by all instances, but every constructor replaces it with a new Lazy
        /// bound to that instance's loader and logger.
        /// </summary>
        private static Lazy<BitmapImage> attachmentBitmapImage;

        private Lazy<string> originalFileName;
        private Lazy<FileName> file;
        private string fileNameDecorated;

        private HighlightMatches matchesFileNameDecorated;
        private bool isSelected;
        private ulong size;
        private System.Windows.Media.ImageSource icon;

        public MailAttachmentViewModel(ILogger logger,
            MailComposition.MailCompositionPart mailAttachment, IImageLoader imageLoader, SequenceNumber seqNumber)
        {
            this.logger = logger;
            this.MailAttachment = mailAttachment;
            // Account stays null when the part has no account.
            if (mailAttachment?.Account != null)
            {
                this.Account = mailAttachment?.Account;
            }

            this.imageLoader = imageLoader;

            // Null or empty part names become the template name plus whatever extension the MIME
            // lookup returns. If the lookup fails, no extension is added. The Lazy is created
            // without thread safety.
            originalFileName = new Lazy<string>(() =>
            {
                string result = mailAttachment.FileName ?? string.Empty;
                if (string.IsNullOrEmpty(result))
                {
                    result = string.Format(unnamedAttachmentTemplate, seqNumber.Next);
                    if (MediaTypeUtils.TryGetExtensionFromMimeType(mailAttachment.MimeType, out string ext))
                    {
                        result += ext;
                    }
                }

                return result;
            }, false);
            file = new Lazy<FileName>(() => new FileName(originalFileName.Value), false);

            // The Size setter calls GenerateDecorateFileName, which reads OriginalFileName, so the
            // name and its sequence number are produced here during construction rather than on
            // first display.
            Size = (ulong)mailAttachment.Size;
            // Produces the same text the Size setter just stored, so the setter's equality check
            // raises no second notification.
            FileNameDecorated = GenerateDecorateFileName();
            attachmentBitmapImage = new Lazy<BitmapImage>(LoadGenericAttachmentImage);
        }

        public bool CanRemove { get; set; }

        public Organizer.Common.Data.Account Account { get; }

        public string OriginalFileName => originalFileName.Value;
        public FileName FileName => file.Value;

        public string FileNameDecorated
        {
            get => fileNameDecorated;
            private set
            {
                if (fileNameDecorated != value)
                {
                    fileNameDecorated = value;
                    RaisePropertyChanged(nameof(FileNameDecorated));
                }
            }
        }

        public HighlightMatches MatchesFileNameDecorated
        {
            get => matchesFileNameDecorated;
            set
            {
                if (matchesFileNameDecorated != value)
                {
                    matchesFileNameDecorated = value;
                    RaisePropertyChanged(nameof(MatchesFileNameDecorated));
                }
            }
        }

        private string GenerateDecorateFileName()
        {
            // Gives the derived name followed by the human-readable size in parentheses; the
            // search highlighting relies on the text starting with the plain name.
            return OriginalFileName + " (" + FileSizeUtils.GetHumanReadableFileSize(Size) + ")";
        }

        /// <summary>
        /// Returns null if the loader throws; the exception is logged and not rethrown.
        /// </summary>
        private BitmapImage LoadGenericAttachmentImage()
        {
            BitmapImage imageSource = null;

            try
            {
                imageSource = imageLoader.LoadImage("attachment");
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return imageSource;
        }

        public int Id => (int)MailAttachment.MessagePartId;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises a change even when the value is the same, and
        /// it always rebuilds FileNameDecorated.
        /// </summary>
        public ulong Size
        {
            get => size;
            set
            {
                size = value;
                RaisePropertyChanged(nameof(Size));
                FileNameDecorated = GenerateDecorateFileName(); ;
            }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                // If both the file-type icon and the generic image are null, icon stays null and
                // the next read tries again.
                if (icon == null)
                {
                    icon = LoadImage();
                    icon ??= MailAttachmentViewModel.attachmentBitmapImage.Value;
                }
                return icon;
            }
        }

        public MailComposition.MailCompositionPart MailAttachment { get; }

        private BitmapImage LoadImage()
        {
            // Starts from the generic image so that a failed or missing icon lookup still returns
            // something.
            var imageSource = MailAttachmentViewModel.attachmentBitmapImage.Value;
            System.Drawing.Bitmap fileIcon = null;

            try
            {
                // The icon is chosen from the file name alone and is disposed when the try block
                // ends, after being copied into a Bitmap.
                using var icon = IconReader.GetFileIcon(FileName.Name, IconReader.IconSize.Small, false);

                if (icon != null)
                {
                    fileIcon = icon.ToBitmap();
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }

            if (fileIcon != null)
            {
                imageSource = BitmapToImageSource(fileIcon);
                // The PNG copy is already made at this point, so the GDI bitmap is no longer
                // needed.
                fileIcon.Dispose();
            }

            return imageSource;
        }
        
        /// <summary>
        /// Converts a GDI bitmap to a WPF image by saving it as PNG into memory and decoding it
        /// back.
        /// </summary>
        private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                // The stream must be rewound after Save, or the decoder would start reading at the
                // end and find no data.
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad makes EndInit read the whole stream at once, so the image stays usable
                // after the using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        /// <summary>
        /// Null keywords leave the previous matches untouched. Matches are searched in the plain
        /// name but shown over the decorated text, which begins with that name.
        /// </summary>
        public void GenerateHighlightMatches(IEnumerable<string> keywords)
        {
            if (keywords != null)
            {
                MatchesFileNameDecorated = new HighlightMatches
                {
                    Collection = SearchKeywordsUtils.GetMatches(this.OriginalFileName, keywords),
                    HighlightedText = this.FileNameDecorated
                };
            }
        }
    }
}
