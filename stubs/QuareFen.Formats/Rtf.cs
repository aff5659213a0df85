// Stand-in for QuareFen.Formats' RTF reader and HTML converter (not served here): the parser keeps
// the RTF text as the root group, the interpreter makes it the document, and the HTML converter
// hands it to the served RtfPipe, which reads the RTF and writes its HTML.
using System.Collections.Generic;
using System.Drawing.Imaging;
using QuareFen.Formats.Rtf.Interpreter;
using QuareFen.Formats.Rtf.Interpreter.Converter.Image;
using QuareFen.Formats.Rtf.Logging;
using QuareFen.Formats.Rtf.Parser;

namespace QuareFen.Formats.Rtf
{
    /// <summary>
    /// The RTF text that a parser reads.
    /// </summary>
    public interface IRtfSource
    {
        string Text { get; }
    }
}

namespace QuareFen.Formats.Rtf.Logging
{
    public interface ILogger
    {
    }

    public class NullLogger : ILogger
    {
    }
}

namespace QuareFen.Formats.Rtf.Parser
{
    /// <summary>
    /// The root group of a parsed RTF text.
    /// </summary>
    public interface IRtfGroup
    {
        string Text { get; }
    }

    /// <summary>
    /// Told of each parsed root group.
    /// </summary>
    public interface IRtfParserListener
    {
        void GroupParsed(IRtfGroup group);
    }

    internal class RtfGroup : IRtfGroup
    {
        public RtfGroup(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}

namespace QuareFen.Formats.Rtf.Parser.Parser
{
    public class RtfParser
    {
        private readonly IRtfParserListener[] listeners;

        public RtfParser(IRtfParserListener[] listeners)
        {
            this.listeners = listeners ?? new IRtfParserListener[0];
        }

        public bool IgnoreContentAfterRootGroup { get; set; }

        /// <summary>
        /// Reads the source; text after the root group's closing brace is dropped when asked.
        /// </summary>
        public void Parse(IRtfSource source)
        {
            var text = source?.Text ?? string.Empty;
            if (IgnoreContentAfterRootGroup)
            {
                text = CutAfterRootGroup(text);
            }

            var group = new RtfGroup(text);
            foreach (var listener in listeners)
            {
                listener.GroupParsed(group);
            }
        }

        private static string CutAfterRootGroup(string text)
        {
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\')
                {
                    i++;
                }
                else if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && --depth == 0)
                {
                    return text.Substring(0, i + 1);
                }
            }

            return text;
        }
    }
}

namespace QuareFen.Formats.Rtf.Parser.Support
{
    public class RtfSource : IRtfSource
    {
        public RtfSource(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    /// <summary>
    /// Keeps the root group that the parser read.
    /// </summary>
    public class RtfParserListenerStructureBuilder : IRtfParserListener
    {
        public IRtfGroup StructureRoot { get; private set; }

        public void GroupParsed(IRtfGroup group)
        {
            StructureRoot = group;
        }
    }
}

namespace QuareFen.Formats.Rtf.Interpreter
{
    /// <summary>
    /// An interpreted RTF document.
    /// </summary>
    public interface IRtfDocument
    {
        string Rtf { get; }
    }

    public interface IRtfInterpreterListener
    {
    }

    public enum RtfVisualImageFormat
    {
        EMF,
        PNG,
        JPG,
        BMP,
        WMF,
    }

    /// <summary>
    /// A picture of the document.
    /// </summary>
    public interface IRtfVisualImage
    {
        RtfVisualImageFormat Format { get; }

        byte[] ImageDataBinary { get; }
    }

    internal class RtfDocument : IRtfDocument
    {
        public RtfDocument(string rtf)
        {
            Rtf = rtf;
        }

        public string Rtf { get; }
    }
}

namespace QuareFen.Formats.Rtf.Interpreter.Support
{
    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(IRtfGroup rtfDocument, params IRtfInterpreterListener[] listeners)
        {
            return new RtfDocument(rtfDocument?.Text ?? string.Empty);
        }
    }
}

namespace QuareFen.Formats.Rtf.Interpreter.Converter.Image
{
    /// <summary>
    /// Which image format a picture of an RTF format is written in.
    /// </summary>
    public interface IRtfVisualImageAdapter
    {
        ImageFormat GetImageFormat(RtfVisualImageFormat rtfVisualImageFormat);
    }

    public partial class RtfVisualImageAdapter : IRtfVisualImageAdapter
    {
        private readonly ImageFormat targetFormat;

        public RtfVisualImageAdapter(ImageFormat targetFormat = null)
        {
            this.targetFormat = targetFormat;
        }

        public ImageFormat GetImageFormat(RtfVisualImageFormat rtfVisualImageFormat)
        {
            if (targetFormat != null)
            {
                return targetFormat;
            }

            switch (rtfVisualImageFormat)
            {
                case RtfVisualImageFormat.EMF: return ImageFormat.Emf;
                case RtfVisualImageFormat.WMF: return ImageFormat.Wmf;
                case RtfVisualImageFormat.JPG: return ImageFormat.Jpeg;
                case RtfVisualImageFormat.BMP: return ImageFormat.Bmp;
                default: return ImageFormat.Png;
            }
        }
    }

    /// <summary>
    /// Writes the document's pictures as image files (an interpreter listener).
    /// </summary>
    public class RtfImageConverter : IRtfInterpreterListener
    {
    }
}

namespace QuareFen.Formats.Rtf.Converter.Html
{
    public enum RtfHtmlConvertScope
    {
        None,
        Document,
        Content,
        All,
        SpecialText,
    }

    public partial class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertSettings()
            : this(new RtfVisualImageAdapter())
        {
        }

        public RtfHtmlConvertSettings(IRtfVisualImageAdapter imageAdapter)
        {
            ImageAdapter = imageAdapter;
            ConvertScope = RtfHtmlConvertScope.All;
            NewLine = System.Environment.NewLine;
        }

        public IRtfVisualImageAdapter ImageAdapter { get; }

        public RtfHtmlConvertScope ConvertScope { get; set; }

        public bool IsShowHiddenText { get; set; }

        public bool UseNonBreakingSpaces { get; set; }

        public bool ConvertVisualHyperlinks { get; set; }

        public string NewLine { get; set; }
    }

    public static class RtfHtmlConverterExtensions
    {
        /// <summary>
        /// The document as HTML (an extension, so that a derived converter's own code still finds
        /// System.Convert under its plain name).
        /// </summary>
        public static string Convert(this RtfHtmlConverter converter) => converter.ConvertDocument();
    }

    /// <summary>
    /// Writes the document as HTML; a whole page, or only the body's content when the scope is Content.
    /// </summary>
    public partial class RtfHtmlConverter
    {
        public RtfHtmlConverter(ILogger logger, IRtfDocument rtfDocument)
            : this(logger, rtfDocument, new RtfHtmlConvertSettings())
        {
        }

        public RtfHtmlConverter(ILogger logger, IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            Logger = logger;
            RtfDocument = rtfDocument;
            Settings = settings;
        }

        protected ILogger Logger { get; }

        public IRtfDocument RtfDocument { get; }

        public RtfHtmlConvertSettings Settings { get; }

        internal string ConvertDocument()
        {
            var content = RtfPipe.Rtf.ToHtml(RtfDocument.Rtf);
            if (Settings.ConvertScope == RtfHtmlConvertScope.Content)
            {
                return content;
            }

            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>" + content + "</body></html>";
        }

        /// <summary>
        /// The src of the index-th picture.
        /// </summary>
        protected virtual string GetImageSrc(int index, IRtfVisualImage visualImage)
        {
            return index + "." + Settings.ImageAdapter.GetImageFormat(visualImage.Format).ToString().ToLowerInvariant();
        }
    }
}
