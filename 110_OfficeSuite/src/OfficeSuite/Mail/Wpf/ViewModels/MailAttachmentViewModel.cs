/*
 * Wraps one message attachment part for display. The constructor takes the id, file name and size
 * from the part and builds a decorated name such as "report.pdf (1 KB)". Setting FileStream later
 * recomputes Size from the stream, and that refreshes the decorated name. Icon is built on first
 * read, using the shell icon for the file name and falling back to a generic attachment image.
 * Search highlighting marks matches in FileName, which is shown inside the decorated name.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Infrastructure;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Extensions;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
	public class MailAttachmentViewModel : ViewModelBase, ISelectable
	{
		public bool CanRemove { get; set; }

        public IMailAccount MailAccount { get; set; }

        /// <summary>
        /// Assigning a stream re-derives Size, so the decorated name tracks the stream's real
        /// length rather than the stored part length.
        /// </summary>
        public Stream FileStream
        {
            get { return fileStream; }
            set
            {
                fileStream = value;
                Size = CalculateSize();
            }
        }

        /// <summary>
        /// With no stream, the size comes from the part, or is 0 when the part has no
        /// ContentLength; otherwise it is the stream length.
        /// </summary>
        private int CalculateSize()
        {
            if (fileStream == null)
            {
                return mailMessagePart.ContentLength.HasValue
                    ? mailMessagePart.CalculateContentLength()
                    : 0;
            }

            return (int)fileStream.Length;
        }

        public int SummaryId { get; private set; }

		public string FileName { get; private set; }

        public string FileNameDecorated
		{
			get { return fileNameDecorated; }
			// The equality guard keeps repeated Size updates from raising a change when the text
			// is unchanged.
			private set
			{
				if (fileNameDecorated != value)
				{
					fileNameDecorated = value;
					RaisePropertyChanged("FileNameDecorated");
				}
			}
		}

		public HighlightMatches MatchesFileNameDecorated
		{
			get
			{
				return matchesFileNameDecorated;
			}
			set
			{
				if (matchesFileNameDecorated != value)
				{
					matchesFileNameDecorated = value;
					RaisePropertyChanged("MatchesFileNameDecorated");
				}
			}
		}

        /// <summary>
        /// This is the name used for icon lookup and as the base name when attachments are saved to
        /// disk.
        /// </summary>
        public string FileNameWithReplacedIllegalChars{ get; private set; }

		public MailAttachmentViewModel(ILogger logger, MailMessagePart mailMessagePart, IImageLoader imageLoader, IFileUtils fileUtils)
		{
			this.logger = logger;
		    this.fileUtils = fileUtils;
		    this.mailMessagePart = mailMessagePart;
			this.imageLoader = imageLoader;

			// SummaryId is read with Value, so the part must carry a SummaryId.
			SummaryId = mailMessagePart.SummaryId.Value;
			// This goes through the Size setter, which already builds FileNameDecorated.
			Size = mailMessagePart.ContentLength.HasValue
				? mailMessagePart.CalculateContentLength()
				: 0;
			FileName = mailMessagePart.FileName;
			FileNameDecorated = mailMessagePart.FileName + " (" + GetHumanReadableFileSize(Size) + ")";
            FileNameWithReplacedIllegalChars = fileUtils.ReplaceIllegalCharsInFileName(mailMessagePart.FileName, '_');
		    // The generic image is not loaded until something reads Value.
		    attachmentBitmapImage = new Lazy<BitmapImage>(LoadGenericAttachmentImage);
		}

        /// <summary>
        /// When loading fails, the exception is logged and null is returned.
        /// </summary>
        private BitmapImage LoadGenericAttachmentImage()
        {
            BitmapImage image = null;
            try
            {
                image = imageLoader.LoadImage("attachment");
			}
            catch (Exception exception)
            {
                logger.LogException(exception);
            }

            return image;
        }

        public MailMessagePart MessagePart
        {
            get { return mailMessagePart; }
        }

		/// <summary>
		/// Divides by 1024 in integer steps, stopping at TB. For example, 1536 becomes 1, giving "1
		/// KB" with the fraction dropped.
		/// </summary>
		private string GetHumanReadableFileSize(int length)
		{
			var suf = new[] { "B", "KB", "MB", "GB", "TB" };
			var place = 0;

			for (; length >= 1024 && place < suf.Length - 1; place++, length /= 1024)
			{
			}

			return string.Format("{0} {1}", length, suf[place]);
		}

		public int Id
		{
            get
            {
                if (mailMessagePart == null)
                {
                    return 0;
                }

                return mailMessagePart.Id;
            }
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (value != isSelected)
				{
					isSelected = value;
					RaisePropertyChanged("IsSelected");
				}
			}
		}

		/// <summary>
		/// Local path of file
		/// </summary>
		public string LocalFilePath { get; set; }

		public int Size
		{
			get { return size;}
			set
            {
                size = value;
				RaisePropertyChanged("Size");
				// The decorated name is rebuilt on every Size assignment, even when the size is
				// unchanged.
				FileNameDecorated = mailMessagePart.FileName + " (" + GetHumanReadableFileSize(Size) + ")";
			}
		}

		/// <summary>
		/// The icon is cached after the first successful load. If both sources give null, the next
		/// read tries again.
		/// </summary>
		public ImageSource Icon
		{
			get
			{
				if (icon == null)
				{
					icon = LoadImage();
					if (icon == null)
						icon = attachmentBitmapImage.Value;
				}

				return icon;
			}
		}

		/// <summary>
		/// Starts from the generic image and replaces it with the shell icon for the file name when
		/// one is found. Shell failures are logged and fall back to the generic image.
		/// </summary>
		private BitmapImage LoadImage()
		{
            var resultImage = attachmentBitmapImage.Value;
			Bitmap bitmap = null;

            try
            {
				using var icon = IconReader.GetFileIcon(FileNameWithReplacedIllegalChars, IconReader.IconSize.Large, false);
				if (icon != null)
                    bitmap = icon.ToBitmap();
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }

			if (bitmap != null)
			{
				resultImage = BitmapToImageSource(bitmap);
				// The GDI bitmap is disposed once it has been copied into the WPF image.
				bitmap.Dispose();
			}

			return resultImage;
		}

		/// <summary>
		/// Encodes the bitmap to PNG in memory and rewinds the stream so the decoder reads from the
		/// start. OnLoad makes EndInit decode the image at once, so the stream can be disposed when
		/// the using block ends.
		/// </summary>
		private BitmapImage BitmapToImageSource(Bitmap bitmap)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				bitmap.Save(ms, ImageFormat.Png);
				ms.Position = 0;

				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.StreamSource = ms;
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.EndInit();

				return bitmapImage;
			}

		}

		/// <summary>
		/// A null searchOptions leaves the previous matches in place. Matches are found in FileName
		/// but shown over FileNameDecorated; because the decorated text starts with FileName, the
		/// match positions line up.
		/// </summary>
		public void GenerateHighlightMatches(SearchOptions searchOptions)
		{
			if (searchOptions != null)
			{
				MatchesFileNameDecorated = new HighlightMatches
											{
												Collection = searchOptions.GetMatches(FileName, "attachments"),
												HighlightedText = FileNameDecorated
											};
			}
		}

		private readonly ILogger logger;
		private readonly IImageLoader imageLoader;
		private readonly IFileUtils fileUtils;
		private MailMessagePart mailMessagePart;
		private Stream fileStream;
		/// <summary>
		/// Because this field is static, all instances share it, and each constructor assigns a new
		/// Lazy to it.
		/// </summary>
		private static Lazy<BitmapImage> attachmentBitmapImage;
		private string fileNameDecorated;
		private HighlightMatches matchesFileNameDecorated;
		private bool isSelected;
		private int size;
		private ImageSource icon;
	}
}
