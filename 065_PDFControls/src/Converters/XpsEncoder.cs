/*
 * Renders ranges of PDF pages into an XPS package on disk, one fixed page per PDF page, using an
 * XpfPageEncoder set up from this object's print settings. Fonts, images and one shared resource
 * dictionary are written once per document through DocumentResources and referenced from each page
 * through PageResources, the IXpsResources the page encoder draws from. The async entry point
 * either exports directly or, for documents with interactive features, does the export inside the
 * Completed handler of a posted WillPrintEvent and posts DidPrintEvent after it succeeds. The
 * export itself runs on a thread-pool task while document scripts are paused and modifications
 * disabled. Static helpers compute the watermark text, its transform and the icon rectangle.
 */
using PDF;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;

namespace PDF.Controls.Converters
{
    using Matrix = System.Windows.Media.Matrix;
    using PageRange = System.Windows.Controls.PageRange;
    using Rect = System.Windows.Rect;

    public class XpsEncoder
    {
        /// <summary>
        /// Has no initializer; the constructor sets it to 1 through the property, so it is always
        /// positive.
        /// </summary>
        private double mScalingFactor;
        private int mHorizontalDpi = 150;
        private int mVerticalDpi = 150;

        /// <summary>
        /// Defaults: no forced rasterization, automatic orientation, custom scaling at factor 1;
        /// both DPI values start at 150 from their field initializers.
        /// </summary>
        public XpsEncoder()
        {
            ForseRasterization = false;
            PageOrientation = XpsPageOrientation.Auto;
            PageScalingMode = XpsPageScalingMode.Custom;
            PageScalingFactor = 1;
        }

        /// <summary>
        /// Copied into every page encoder; zero or negative values throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int HorizontalDpi
        {
            get
            {
                return mHorizontalDpi;
            }

            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();

                mHorizontalDpi = value;
            }
        }

        public int VerticalDpi
        {
            get
            {
                return mVerticalDpi;
            }

            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();

                mVerticalDpi = value;
            }
        }

        /// <summary>
        /// Passed as the last argument of XpfPageEncoder.Encode for every page.
        /// </summary>
        public bool ForseRasterization
        {
            get;
            set;
        }

        public bool Grayscale
        {
            get;
            set;
        }

        /// <summary>
        /// When null, the encoder's MediaWidth and MediaHeight are set to null instead of a size.
        /// </summary>
        public PageMediaSize PageMediaSize
        {
            get;
            set;
        }

        /// <summary>
        /// Copied into the encoder's watermark hard-margin settings; the static layout helpers take
        /// the same Thickness so the watermark stays inside these margins.
        /// </summary>
        public Thickness PageHardMargins
        {
            get;
            set;
        }

        /// <summary>
        /// Each side is copied into the matching crop-box inset of the page encoder.
        /// </summary>
        public Thickness PageCropBoxInsets
        {
            get;
            set;
        }

        public double PageScalingFactor
        {
            get
            {
                return mScalingFactor;
            }

            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();

                mScalingFactor = value;
            }
        }

        public XpsPageOrientation PageOrientation
        {
            get;
            set;
        }

        public XpsPageScalingMode PageScalingMode
        {
            get;
            set;
        }

        /// <summary>
        /// A null value reaches the encoder as an empty string.
        /// </summary>
        public string WatermarkText
        {
            get;
            set;
        }

        /// <summary>
        /// Family name, OpenType weight and stretch, and an italic flag are taken from this
        /// typeface for each page; when it is null, the encoder's watermark font settings are not
        /// set at all.
        /// </summary>
        public Typeface WatermarkFont
        {
            get;
            set;
        } = new Typeface("Segoe UI regular");

        /// <summary>
        /// Converted to a PDF.Bitmap by CreateCoreBitmap for every page; null means the encoder
        /// gets no icon.
        /// </summary>
        public BitmapSource WatermarkIcon
        {
            get;
            set;
        }

        /// <summary>
        /// The icon square's edge and the minimum gap to the media edges, in the same units as the
        /// media sizes passed to the layout helpers.
        /// </summary>
        public static readonly double WatermarkIconSize = 32;
        public static readonly double WatermarkPadding = 8;

        /// <summary>
        /// Alpha byte from 0 to 255 for the watermark, used as the brush alpha in
        /// GetWatermarkFormattedText; 34 of 255 is roughly 13 percent opacity.
        /// </summary>
        public byte WatermarkOpacity
        {
            get;
            set;
        } = 34;

        /// <summary>
        /// State shared by all pages of one XPS document: fonts keyed by system font URI, images
        /// keyed by PDF object name, small inline images keyed by the base64 text of their PNG
        /// bytes, and one resource dictionary part. The dictionary is created lazily by the first
        /// page that asks for it; later pages only reference it.
        /// </summary>
        private class DocumentResources
        {
            public DocumentResources(Document document)
            {
                this.Environment = document.Environment.Environment;
                CachedFonts = new Dictionary<string, Uri>();
                CachedImages = new Dictionary<string, XpsImageInfo>();
                CachedInlineImages = new Dictionary<string, Uri>();
            }

            public Dictionary<string, Uri> CachedFonts
            {
                get;
                private set;
            }

            public Dictionary<string, XpsImageInfo> CachedImages
            {
                get;
                private set;
            }

            public Dictionary<string, Uri> CachedInlineImages
            {
                get;
                private set;
            }

            public PDF.Environment Environment
            {
                get;
                private set;
            }

            private XpsResourceDictionary ResourceDictionary
            {
                get;
                set;
            }

            /// <summary>
            /// Maps each resource key to the element name written for it; a repeated key overwrites
            /// the earlier entry.
            /// </summary>
            private Dictionary<string, string> CachedResources = new Dictionary<string, string>();

            private XmlWriter ResourceDictionaryWriter
            {
                get;
                set;
            }

            /// <summary>
            /// The first call creates the dictionary part on the calling page's writer and opens
            /// its root ResourceDictionary element with the x key namespace; the root stays open
            /// until Commit. Later calls only add a reference to the existing part on the new page.
            /// </summary>
            public Uri AddResourceDictionary(IXpsFixedPageWriter pageWriter)
            {
                if (ResourceDictionary != null)
                    pageWriter.AddResource(typeof(XpsResourceDictionary), ResourceDictionary.Uri);
                else
                {
                    ResourceDictionary = pageWriter.AddResourceDictionary();

                    XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                    xmlWriterSettings.Indent = true;
                    xmlWriterSettings.IndentChars = "\t";

                    ResourceDictionaryWriter = XmlWriter.Create(ResourceDictionary.GetStream(), xmlWriterSettings);
                    ResourceDictionaryWriter.WriteStartDocument();
                    ResourceDictionaryWriter.WriteStartElement("ResourceDictionary", "http://schemas.microsoft.com/xps/2005/06");
                    ResourceDictionaryWriter.WriteAttributeString("xmlns", "x", null, "http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key");
                }

                return ResourceDictionary.Uri;
            }

            /// <summary>
            /// Returns null until some page has created the dictionary. Otherwise it writes an open
            /// element with x:Key and returns the shared writer; the caller writes the content and
            /// end tag on that writer.
            /// </summary>
            public XmlWriter AddResource(string key, string type)
            {
                if (ResourceDictionaryWriter == null)
                    return null;

                ResourceDictionaryWriter.WriteStartElement(type);
                ResourceDictionaryWriter.WriteAttributeString("x", "Key", null, key);

                CachedResources[key] = type;

                return ResourceDictionaryWriter;
            }

            public string FindResource(string key)
            {
                if (!CachedResources.ContainsKey(key))
                    return null;

                return CachedResources[key];
            }

            /// <summary>
            /// Closes the root element, the document and the writer, then commits the part; it does
            /// nothing if no page asked for a dictionary. CreateXpsDocument calls it once, after
            /// the last page.
            /// </summary>
            public void Commit()
            {
                if (ResourceDictionary == null)
                    return;

                ResourceDictionaryWriter.WriteEndElement();
                ResourceDictionaryWriter.WriteEndDocument();
                ResourceDictionaryWriter.Close();

                ResourceDictionary.Commit();
            }
        }

        /// <summary>
        /// Per-page view of the document caches, handed to the page encoder. A part that another
        /// page's writer created is added to this page as a resource reference, and ReferredObjects
        /// holds the keys already referenced so each is added once per page.
        /// </summary>
        private class PageResources : IXpsResources
        {
            public PageResources(DocumentResources documentResources, IXpsFixedPageWriter pageWriter)
            {
                PageWriter = pageWriter;
                this.DocumentResources = documentResources;
            }

            internal Dictionary<string, Uri> CachedFonts
            {
                get
                {
                    return DocumentResources.CachedFonts;
                }
            }

            internal Dictionary<string, XpsImageInfo> CachedImages
            {
                get
                {
                    return DocumentResources.CachedImages;
                }
            }

            internal Dictionary<string, Uri> CachedInlineImages
            {
                get
                {
                    return DocumentResources.CachedInlineImages;
                }
            }

            public PDF.Environment Environment
            {
                get
                {
                    return DocumentResources.Environment;
                }
            }

            private HashSet<string> ReferredObjects = new HashSet<string>();

            /// <summary>
            /// The first read on a page registers the dictionary with this page's writer, creating
            /// it if no page has yet; later reads reuse the stored URI.
            /// </summary>
            public string GlobalResourceDictionary
            {
                get
                {
                    if (mGlobalResourceDictionary == null)
                        mGlobalResourceDictionary = DocumentResources.AddResourceDictionary(PageWriter);

                    return mGlobalResourceDictionary.ToString();
                }
            }

            private IXpsFixedPageWriter PageWriter
            {
                get;
                set;
            }

            private DocumentResources DocumentResources
            {
                get;
                set;
            }

            private Uri mGlobalResourceDictionary;

            /// <summary>
            /// Parses a GUID from the new font part's file name (Guid.Parse throws if it is not
            /// one), lets the XpsFont helper rewrite the bytes in place with that GUID, then writes
            /// and commits the part. The caller's array is changed.
            /// </summary>
            private Uri AddFont(byte[] data)
            {
                using (XpsFont xpsFont = PageWriter.AddFont())
                {
                    var id = Guid.Parse(Path.GetFileNameWithoutExtension(xpsFont.Uri.ToString()));
                    XpsFont.ObfuscateFontData(data, id);


                    xpsFont.GetStream().Write(data, 0, data.Length);
                    xpsFont.Commit();

                    return xpsFont.Uri;
                }
            }

            /// <summary>
            /// Both supported formats are stored as PNG parts; any other format throws
            /// NotImplementedException.
            /// </summary>
            private XpsImage AddImage(XpsPixelFormat pixelFormat)
            {
                switch (pixelFormat)
                {
                    case XpsPixelFormat.RGB: return PageWriter.AddImage(XpsImageType.PngImageType);
                    case XpsPixelFormat.RGBA: return PageWriter.AddImage(XpsImageType.PngImageType);
                    default: throw new NotImplementedException();
                }
            }

            /// <summary>
            /// Wraps the 4-byte-per-pixel buffer as Bgr32 for RGB, where the fourth byte is
            /// ignored, or Bgra32 for RGBA, and encodes it as PNG. An image with a valid object id
            /// gets its own part, cached by object name for FindImage. An inline image is encoded
            /// to memory first so that small duplicates can share one part.
            /// </summary>
            public Uri AddImage(ObjectId id, Bitmap bitmap, int dpiX, int dpiY, XpsPixelFormat pixelFormat)
            {
                BitmapEncoder bitmapEncoder;
                BitmapSource bitmapSource;

                switch (pixelFormat)
                {
                    case XpsPixelFormat.RGB:
                        bitmapEncoder = new PngBitmapEncoder();
                        // Stride is width times 4 and the buffer size is height times stride; a
                        // 100 by 50 bitmap gives a 400-byte stride and 20000 bytes.
                        bitmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height, dpiX, dpiY, System.Windows.Media.PixelFormats.Bgr32, null, bitmap.Pixels, bitmap.Height * bitmap.Width * 4, bitmap.Width * 4);
                        break;

                    case XpsPixelFormat.RGBA:
                        bitmapEncoder = new PngBitmapEncoder();
                        bitmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height, dpiX, dpiY, System.Windows.Media.PixelFormats.Bgra32, null, bitmap.Pixels, bitmap.Height * bitmap.Width * 4, bitmap.Width * 4);
                        break;

                    default:
                        throw new NotImplementedException();
                }

                bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));

                if (id.IsValid())
                {
                    var name = PdfObjectName(id);
                    using (XpsImage xpsImage = AddImage(pixelFormat))
                    {
                        // Dictionary.Add throws ArgumentException if this object name is already
                        // cached.
                        CachedImages.Add(name, new XpsImageInfo(xpsImage.Uri, bitmap.Width, bitmap.Height));
                        bitmapEncoder.Save(xpsImage.GetStream());

                        return xpsImage.Uri;
                    }
                }
                else
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        bitmapEncoder.Save(stream);

                        string base64Hash = null;
                        // Only encoded images of 1000 bytes or less are keyed by their base64
                        // text; larger inline images always get a new part and are never shared.
                        if (stream.Length <= 1000)
                        {
                            base64Hash = System.Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
                            if (CachedInlineImages.ContainsKey(base64Hash))
                            {
                                var uri = CachedInlineImages[base64Hash];
                                // The cached part may belong to an earlier page, so this page adds
                                // a reference to it, once.
                                if (!ReferredObjects.Contains(base64Hash))
                                {
                                    PageWriter.AddResource(typeof(XpsImage), uri);
                                    ReferredObjects.Add(base64Hash);
                                }
                                return uri;
                            }
                        }

                        using (XpsImage xpsImage = AddImage(pixelFormat))
                        {
                            if (base64Hash != null)
                                CachedInlineImages.Add(base64Hash, xpsImage.Uri);

                            xpsImage.GetStream().Write(stream.GetBuffer(), 0, (int)stream.Length);

                            return xpsImage.Uri;
                        }
                    }
                }
            }

            /// <summary>
            /// Resolves the descriptor to an installed system font, or returns null when none
            /// matches. The cache key is the font URI, which includes the face index. The first use
            /// in the document reads and embeds the whole font file and returns its URI at once,
            /// because the part was created by this page's writer. Later uses add a page reference
            /// once per page.
            /// </summary>
            public string FindFont(FontDescriptor descriptor, string cidFontCollection)
            {
                SystemFont systemFont = Environment.FindSystemFont(descriptor, cidFontCollection);
                if (systemFont == null)
                    return null;

                Uri uri = SystemFontSelector.MakeFontUri(systemFont.Path, systemFont.FaceIndex);

                var key = uri.ToString();

                if (!CachedFonts.ContainsKey(key))
                {
                    using (Stream fontStream = new GlyphTypeface(uri).GetFontStream())
                    {
                        byte[] bytes = new byte[fontStream.Length];
                        // ReadExactly either fills all fontStream.Length bytes or throws
                        // EndOfStreamException.
                        fontStream.ReadExactly(bytes, 0, bytes.Length);

                        var fontUri = AddFont(bytes);
                        CachedFonts.Add(key, fontUri);
                        return fontUri.ToString();
                    }
                }

                if (!ReferredObjects.Contains(key))
                {
                    PageWriter.AddResource(typeof(XpsFont), CachedFonts[key]);
                    ReferredObjects.Add(key);
                }

                return CachedFonts[key].ToString();
            }

            /// <summary>
            /// Builds a WPF typeface, using "Segoe UI" when the family is null or empty, and
            /// returns the local path of its font file, or null when no glyph typeface exists.
            /// Nothing is embedded here.
            /// </summary>
            public string FindWatermarkFont(string family, int weight, bool italic, int stretch)
            {
                if (!new Typeface(new FontFamily(string.IsNullOrEmpty(family) ? "Segoe UI" : family),
                    italic ? FontStyles.Italic : FontStyles.Normal,
                    FontWeight.FromOpenTypeWeight(weight), FontStretch.FromOpenTypeStretch(stretch)).
                    TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
                {
                    return null;
                }

                return glyphTypeface.FontUri.AbsolutePath;
            }

            private string PdfObjectName(ObjectId id)
            {
                // Key for cached images; object 12, generation 0 gives "R 12 0".
                return string.Format("R {0} {1}", id.mObject, id.mGeneration);
            }

            /// <summary>
            /// Returns null and sets both sizes to -1 when the object was never added; otherwise it
            /// returns the cached URI and pixel size and references the part on this page once.
            /// </summary>
            public string FindImage(ObjectId id, out int width, out int height)
            {
                string objName = PdfObjectName(id);

                if (!CachedImages.ContainsKey(objName))
                {
                    width = -1;
                    height = -1;
                    return null;
                }

                XpsImageInfo imageInfo = CachedImages[objName];
                width = imageInfo.Width;
                height = imageInfo.Height;

                if (!ReferredObjects.Contains(objName))
                {
                    PageWriter.AddResource(typeof(XpsImage), imageInfo.Uri);
                    ReferredObjects.Add(objName);
                }

                return imageInfo.Uri.ToString();
            }

            public XmlWriter AddResource(string key, string type)
            {
                return DocumentResources.AddResource(key, type);
            }

            /// <summary>
            /// True once any page of the document has registered the key, because keys live in the
            /// shared DocumentResources.
            /// </summary>
            public bool ContainsResource(string key)
            {
                return DocumentResources.FindResource(key) != null;
            }
        }

        /// <summary>
        /// Converts to Bgra32 if needed so the copy matches the 4-bytes-per-pixel layout of
        /// PDF.Bitmap.
        /// </summary>
        private static PDF.Bitmap CreateCoreBitmap(BitmapSource source)
        {
            // A null source yields a null bitmap, so the encoder receives no icon.
            if (source is null)
                return null;

            var bitmap = source;
            if (bitmap.Format != System.Windows.Media.PixelFormats.Bgra32)
                bitmap = new FormatConvertedBitmap(bitmap, System.Windows.Media.PixelFormats.Bgra32, null, 0);

            // Four bytes per Bgra32 pixel: a 32-pixel-wide icon has a 128-byte stride.
            int stride = bitmap.PixelWidth * 4;
            var coreBitmap = new PDF.Bitmap(bitmap.PixelWidth, bitmap.PixelHeight);

            bitmap.CopyPixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), coreBitmap.Pixels, bitmap.PixelHeight * stride, stride);
            return coreBitmap;
        }

        protected void CreateXpsDocument(Document document, List<PageRange> pageRanges, ISet<ObjectId> hiddenOCGroups,
            string path, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Counts pages only for progress reporting; ranges 1 to 3 and 7 to 7 give 4.
            int totalPageCount = 0;
            foreach (PageRange range in pageRanges)
                totalPageCount += range.PageTo - range.PageFrom + 1;

            using (Package package = Package.Open(path))
            {
                using (XpsDocument xpsDocument = new XpsDocument(package))
                {
                    IXpsFixedDocumentSequenceWriter fixedDocumentSequence = xpsDocument.AddFixedDocumentSequence();
                    IXpsFixedDocumentWriter fixedDocument = fixedDocumentSequence.AddFixedDocument();
                    int currentPage = 0;

                    // One shared instance per document, so each font or image object is embedded
                    // once however many pages use it.
                    DocumentResources resources = new DocumentResources(document);

                    foreach (PageRange range in pageRanges)
                    {
                        int i = range.PageFrom;

                        while (true)
                        {
                            // Cancellation is checked before each page, and Encode also receives
                            // the token.
                            cancellationToken.ThrowIfCancellationRequested();

                            Page page = document.LoadPage(i);
                            try
                            {
                                IXpsFixedPageWriter fixedPage = fixedDocument.AddFixedPage();

                                // A new encoder is set up for every page from the current property
                                // values, and the watermark icon is converted again each time.
                                XpfPageEncoder encoder = new XpfPageEncoder();
                                encoder.Grayscale = Grayscale;
                                encoder.HorizontalDpi = HorizontalDpi;
                                encoder.VerticalDpi = VerticalDpi;

                                encoder.Orientation = PageOrientation;
                                encoder.ScalingMode = PageScalingMode;
                                encoder.ScalingFactor = PageScalingFactor;

                                encoder.CropBoxInsetTop = PageCropBoxInsets.Top;
                                encoder.CropBoxInsetBottom = PageCropBoxInsets.Bottom;
                                encoder.CropBoxInsetLeft = PageCropBoxInsets.Left;
                                encoder.CropBoxInsetRight = PageCropBoxInsets.Right;

                                encoder.WatermarkText = WatermarkText ?? string.Empty;
                                encoder.WatermarkOpacity = WatermarkOpacity;
                                encoder.WatermarkHardMarginLeft = PageHardMargins.Left;
                                encoder.WatermarkHardMarginTop = PageHardMargins.Top;
                                encoder.WatermarkHardMarginRight = PageHardMargins.Right;
                                encoder.WatermarkHardMarginBottom = PageHardMargins.Bottom;
                                if (WatermarkFont != null)
                                {
                                    encoder.WatermarkFontFamily = WatermarkFont.FontFamily.Source;
                                    encoder.WatermarkFontWeight = WatermarkFont.Weight.ToOpenTypeWeight();
                                    // The encoder takes only an italic flag, so oblique typefaces
                                    // count as italic.
                                    encoder.WatermarkFontItalic = WatermarkFont.Style == FontStyles.Italic || WatermarkFont.Style == FontStyles.Oblique;
                                    encoder.WatermarkFontStretch = WatermarkFont.Stretch.ToOpenTypeStretch();
                                }
                                encoder.WatermarkIcon = CreateCoreBitmap(WatermarkIcon);

                                if (PageMediaSize != null)
                                {
                                    encoder.MediaWidth = PageMediaSize.Width;
                                    encoder.MediaHeight = PageMediaSize.Height;
                                }
                                else
                                {
                                    encoder.MediaWidth = null;
                                    encoder.MediaHeight = null;
                                }

                                // A new PageResources per page gives each page its own set of
                                // referenced keys while it shares the document caches.
                                PageResources pageResources = new PageResources(resources, fixedPage);

                                encoder.Resources = pageResources;
                                encoder.Encode(page, hiddenOCGroups, fixedPage.XmlWriter, cancellationToken, ForseRasterization);
                                fixedPage.Commit();
                            }
                            finally
                            {
                                // The loaded page is closed even when encoding or the commit
                                // throws.
                                page.Close();
                            }

                            currentPage++;
                            // Reports the fraction of pages done, from 0 toward 1.
                            progress.Report((double)currentPage / totalPageCount);

                            // The range's last page ends the loop; when PageFrom is greater than
                            // PageTo the walk goes backwards, and when the two are equal one page
                            // is written.
                            if (i == range.PageTo)
                                break;

                            if (range.PageFrom < range.PageTo)
                                i++;
                            else
                                i--;
                        }
                    }

                    // The shared dictionary is committed only after every page has written into
                    // it, then the fixed document, then the sequence.
                    resources.Commit();

                    fixedDocument.Commit();
                    fixedDocumentSequence.Commit();
                }
            }
        }

        /// <summary>
        /// Documents without interactive features are exported at once. Otherwise a WillPrintEvent
        /// is posted and the export runs in its Completed handler, which ends the
        /// TaskCompletionSource as canceled, faulted or done. Awaiting it rethrows cancellation or
        /// the error, so DidPrintEvent is posted only after a successful export.
        /// </summary>
        public async Task CreateXpsDocumentAsync(PagedDocument pagedDocument, List<PageRange> pageRanges, ISet<ObjectId> hiddenOCGroups,
            string path, IProgress<double> progress, CancellationToken cancellationToken)
        {
            Document document = pagedDocument.Document;
            if (!document.InteractiveFeaturesEnabled)
            {
                await CreateXpsDocumentInternalAsync(document, pageRanges, hiddenOCGroups, path, progress, cancellationToken);
                return;
            }

            TaskCompletionSource tcs = new TaskCompletionSource();
            Event e = new WillPrintEvent(document);
            // The async handler catches every exception into the TaskCompletionSource, so failures
            // reach the awaiting caller.
            e.Completed += async delegate (object sender, object args)
            {
                /* documment changes are not allowed in this code block (do not assume that we are on UI thread) */

                try
                {
                    await CreateXpsDocumentInternalAsync(document, pageRanges, hiddenOCGroups, path, progress, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    tcs.SetCanceled();
                    return;
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                    return;
                }

                tcs.SetResult();
            };

            document.Post(e);

            await tcs.Task;

            document.Post(new DidPrintEvent(document));
        }

        private async Task CreateXpsDocumentInternalAsync(Document document, List<PageRange> pageRanges, ISet<ObjectId> hiddenOCGroups,
            string path, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Scripts are paused and edits blocked for the whole background export; the finally
            // block restores both even when the export is canceled or fails.
            document.PauseScripts();
            document.DisableModifications();

            try
            {
                // Passing the token to Task.Run means a token that is already canceled cancels the
                // task without running the export.
                await Task.Run(delegate ()
                {
                    CreateXpsDocument(document, pageRanges, hiddenOCGroups, path, progress, cancellationToken);
                }, cancellationToken);
            }
            finally
            {
                document.ResumeScripts();
                document.EnableModifications();
            }
        }

        /// <summary>
        /// Uses an em size of 1 and 1 pixel per dip, so the text's final size comes only from the
        /// watermark matrix; the brush is black with the given alpha.
        /// </summary>
        public static FormattedText GetWatermarkFormattedText(Typeface typeface, string watermark, TextAlignment textAlignment, byte opacity)
        {
            return new FormattedText(watermark,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                typeface,
                1.0,
                new SolidColorBrush(System.Windows.Media.Color.FromArgb(opacity, 0, 0, 0)),
                1.0)
            {
                TextAlignment = textAlignment
            };
        }

        /// <summary>
        /// Diagonal mode fits the text into a square of side min(width, height), centered on the
        /// media and turned by -45 degrees. Otherwise it places one line beside the icon at the top
        /// left. Example: 600 by 800 media, text 10 wide and 1 high: size 600, lineHeight about
        /// 545.45, diagHeight about 771.4, scale about 77.1, then lineHeight grows by 100 to about
        /// 645.45, and left is 0.
        /// </summary>
        public static Matrix GetWatermarkMatrix(double mediaWidth, double mediaHeight, FormattedText formattedText, bool diagonal, Thickness mediaHardMargins)
        {
            if (diagonal)
            {
                // fit inside a square
                double size = Math.Min(mediaHeight, mediaWidth);

                // calculate square size
                double lineHeight = size * formattedText.Width / formattedText.Height / (1 + formattedText.Width / formattedText.Height);
                // The diagonal of a square whose side is lineHeight becomes the target text width.
                double diagHeight = Math.Sqrt(2 * lineHeight * lineHeight);

                // center square
                lineHeight += (mediaHeight - size) / 2;
                double left = (mediaWidth - size) / 2;

                // rotate, scale, translate
                double scale = diagHeight / formattedText.Width;

                Matrix result = Matrix.Identity;
                // Matrix.Rotate, Scale and Translate each append, so points are rotated first,
                // then scaled, then moved into place.
                result.Rotate(-45);
                result.Scale(scale, scale);
                result.Translate(left, lineHeight);
                return result;
            }
            else
            {
                // apply padding to hard margins
                double left = Math.Max(mediaHardMargins.Left, WatermarkPadding);
                double right = Math.Max(mediaHardMargins.Right, WatermarkPadding);
                double top = Math.Max(mediaHardMargins.Top, WatermarkPadding);

                Matrix result = Matrix.Identity;

                // scale to fit in one line
                int lineCount = formattedText.Text.Split('\n').Length;
                double lineHeight = formattedText.Height / lineCount;
                double scale = WatermarkIconSize / (lineHeight * 2);
                scale = Math.Min(scale, (mediaWidth - WatermarkIconSize - WatermarkPadding - left - right) / formattedText.Width);
                result.Scale(scale, scale);

                // translate (icon size, left and top padings and a half of average char height)
                result.Translate(WatermarkIconSize + left + WatermarkPadding, top);

                // A single line is moved down by half its scaled height, so in the example it
                // lands at y = 8 + 8 = 16, next to the icon's middle.
                if (lineCount == 1)
                    result.Translate(0.0, scale * lineHeight / 2);

                return result;
            }
        }

        /// <summary>
        /// The icon square sits at the top left inside the hard margins, at least WatermarkPadding
        /// from each edge; left 20 and top 5 give a rectangle at (20, 8) of size 32 by 32.
        /// </summary>
        public static Rect GetIconRect(Thickness mediaHardMargins)
        {
            // apply padding to hard margins
            var left = Math.Max(mediaHardMargins.Left, WatermarkPadding);
            var top = Math.Max(mediaHardMargins.Top, WatermarkPadding);

            return new Rect(left, top, WatermarkIconSize, WatermarkIconSize);
        }
    }
}
