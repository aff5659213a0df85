/*
 * Converts RTF text to HTML with the QuareFen RTF library and collects the pictures embedded in
 * it. Convert parses the RTF into a group tree, then runs an interpreter whose listeners build a
 * document and, for plain RTF, decode each picture from its hex data. Each decoded picture is then
 * recorded with the URL and image format the convert settings give it, and the built document is
 * rendered to HTML. When isFromHtml is set, an EncapsulatedHtmlInterpreter is used instead and the
 * output keeps only special text, unescaped, with visuals ignored. ImagesPath must be set before
 * Convert for image URLs to point into that folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using QuareFen.Formats.Rtf.Converter.Html;

namespace OfficeSuite.Organizer.Import.Pst.RtfToHtml
{
    internal class PstRtfToHtmlConverter
    {
        private readonly QuareFen.Formats.Rtf.Logging.ILogger logger;

        /// <summary>
        /// Folder for image URLs; when null or empty, Convert falls back to default convert
        /// settings.
        /// </summary>
        private string imagesPath;

        private string rtf;

        /// <summary>
        /// Chooses the EncapsulatedHtmlInterpreter path in Convert instead of the standard RTF
        /// interpreter.
        /// </summary>
        private bool isFromHtml;

        public IEnumerable<ImageInfo> Images
        {
            get
            {
                return images;
            }
        }

        public string ImagesPath 
        { 
            get => imagesPath; 
            set => imagesPath = value; 
        }

        /// <summary>
        /// Convert appends to this list and never clears it, so a second call on one instance adds
        /// the same pictures again.
        /// </summary>
        private List<ImageInfo> images = new List<ImageInfo>();

        public PstRtfToHtmlConverter(QuareFen.Formats.Rtf.Logging.ILogger logger,string rtf,bool isFromHtml)
        {
            this.logger = logger;
            this.rtf = rtf;
            this.isFromHtml = isFromHtml;
        }
        public string Convert()
        {
            QuareFen.Formats.Rtf.Parser.IRtfGroup group = QuareFen.Formats.Rtf.Parser.Support.RtfParserTool.Parse(rtf);
            QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreterListenerDocumentBuilder builder = new QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreterListenerDocumentBuilder();

            RtfInterpreterImageListener imageListener = new RtfInterpreterImageListener();

            QuareFen.Formats.Rtf.Converter.Html.RtfHtmlConvertSettings settings;
            // The non-empty case gives the image adapter a pattern of the folder, a directory
            // separator and two placeholders, which the adapter fills in for each picture.
            if (string.IsNullOrEmpty(imagesPath))
            {
                settings = new QuareFen.Formats.Rtf.Converter.Html.RtfHtmlConvertSettings();
            }
            else
            {
                settings = new QuareFen.Formats.Rtf.Converter.Html.RtfHtmlConvertSettings(new QuareFen.Formats.Rtf.Interpreter.Converter.Image.RtfVisualImageAdapter(
               imagesPath + System.IO.Path.DirectorySeparatorChar + "{0}{1}"));
            }

            QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreterSettings settingsInterpret = new QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreterSettings
            {
                IgnoreDuplicatedFonts = true,
                IgnoreUnknownFonts = true,
            };
            QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreterBase interpreter;
            // No image listener is attached on this path, so imageListener.Images stays empty, the
            // loop below adds nothing and Images ends up empty.
            if (isFromHtml)
            {
                interpreter = new EncapsulatedHtmlInterpreter(settingsInterpret);
                settings.ConvertScope = QuareFen.Formats.Rtf.Converter.Html.RtfHtmlConvertScope.SpecialText;
                settings.DoNotEscapeText = true;
                settings.IgnoreRtfVisuals = true;
            }
            else
            {
                interpreter = new QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreter(settingsInterpret);
                // The image listener has to be attached before Interpret runs, or it would receive
                // none of the inserted pictures.
                interpreter.AddInterpreterListener(imageListener);
                settings.ImagesPath = ImagesPath;
                settings.SpecialCharsRepresentation = "NonBreakingSpace= ,RightSingleQuote='";
                settings.UseDivForParagraphs = true;
            }

            interpreter.AddInterpreterListener(builder);
            interpreter.Interpret(group);

            // Pictures are numbered from 1 for GetImageUrl, so the third picture (i = 2) gets its
            // URL built with index 3 and its own format.
            for (int i = 0; i < imageListener.Images.Count; i++)
            {
                QuareFen.Formats.Rtf.Interpreter.RtfVisualImageFormat format = imageListener.Images[i].RtfImageFormat;
                images.Add(new ImageInfo
                {
                    Image = imageListener.Images[i].Image,
                    RtfImageFormat = imageListener.Images[i].RtfImageFormat,
                    Path = settings.GetImageUrl(i + 1, format),
                    ImageFormat = settings.ImageAdapter.GetImageFormat(format),
                });
            }
            // The converter renders builder.Document, which is only filled once Interpret above
            // has run.
            var rtfConverter = new QuareFen.Formats.Rtf.Converter.Html.RtfHtmlConverter(logger, builder.Document, settings);

            if (isFromHtml)
            {
                // The encapsulated HTML path swaps in an empty style converter, matching the
                // unescaped special-text settings chosen above.
                rtfConverter.StyleConverter = new QuareFen.Formats.Rtf.Converter.Html.RtfEmptyHtmlStyleConverter();
            }

            return rtfConverter.Convert();
        }
    }

    /// <summary>
    /// A decoded picture and its RTF format, produced by the image listener and copied into
    /// ImageInfo by Convert.
    /// </summary>
    internal class RtfImageInfo
    {
        public System.Drawing.Image Image { get; internal set; }
        public QuareFen.Formats.Rtf.Interpreter.RtfVisualImageFormat RtfImageFormat { get; internal set; }
    }

    /// <summary>
    /// Interpret image
    /// </summary>
    internal class RtfInterpreterImageListener : QuareFen.Formats.Rtf.Interpreter.Interpreter.RtfInterpreterListenerBase
    {
        /// <summary>
        /// Gets the list of inserted images
        /// </summary>
        public List<RtfImageInfo> Images
        {
            get
            {
                return images;
            }
        }

        /// <summary>
        /// List of inserted images
        /// </summary>
        private List<RtfImageInfo> images = new List<RtfImageInfo>();

        /// <summary>
        /// Insert a specified image
        /// </summary>
        /// <param name="context">The interpreter context</param>
        /// <param name="format">The format</param>
        /// <param name="width">The width</param>
        /// <param name="height">The height</param>
        /// <param name="desiredWidth">The desired width</param>
        /// <param name="desiredHeight">The desired height</param>
        /// <param name="scaleWidthPercent">The scale width percent</param>
        /// <param name="scaleHeightPercent">The scale height percent</param>
        /// <param name="imageDataHex">The image data as a hexadecimal string</param>
        protected override void DoInsertImage(
            QuareFen.Formats.Rtf.Interpreter.IRtfInterpreterContext context,
            QuareFen.Formats.Rtf.Interpreter.RtfVisualImageFormat format,
            int width,
            int height,
            int desiredWidth,
            int desiredHeight,
            int scaleWidthPercent,
            int scaleHeightPercent,
            string imageDataHex)
        {
            // The stream stays open for the image's lifetime, since an image format may read lazily
            // from its stream. Invalid image data makes FromStream throw, which ends the
            // whole conversion.
            MemoryStream ms = new MemoryStream(HexStringToBytes(imageDataHex));
            Image img = Image.FromStream(ms);
            // Pictures are stored in the order the interpreter inserts them, which is the order
            // Convert numbers them in.
            images.Add(new RtfImageInfo { Image = img, RtfImageFormat = format });
        }

        /// <summary>
        /// Hex string to bytes
        /// </summary>
        /// <param name="hex">The hex string</param>
        /// <returns>The resulted bytes</returns>
        private byte[] HexStringToBytes(string hex)
        {
            // Null data yields an empty byte array here instead of an exception.
            if (hex == null)
            {
                return Array.Empty<byte>();
            }

            // Two hex digits make one byte, e.g. "0aff" gives the bytes 0x0A and 0xFF; with an odd
            // length the last Substring runs past the end of the string and throws.
            var result = new byte[hex.Length / 2];
            int b = 0;
            for (int i = 0; i < hex.Length; i += 2)
            {
                // Each pair is parsed in base 16; a non-hex character makes Convert.ToByte throw a
                // FormatException.
                result[b] = System.Convert.ToByte(hex.Substring(i, 2), 16);
                b++;
            }
            return result;
        }
    }
}
