// Stand-in for QuareFen.Formats' RTF interpreter (see Rtf.cs): as there, the interpreted document is the RTF
// text of the root group, which the HTML converter hands to the served RtfPipe; the settings that the archive
// import gives are kept, and a picture's file name is made from the adapter's pattern.
using System;
using System.Collections.Generic;
using QuareFen.Formats.Rtf.Interpreter;
using QuareFen.Formats.Rtf.Interpreter.Converter.Image;
using QuareFen.Formats.Rtf.Parser;

namespace QuareFen.Formats.Rtf
{
    public class RtfException : Exception
    {
        public RtfException(string message)
            : base(message)
        {
        }
    }
}

namespace QuareFen.Formats.Rtf.Parser.Support
{
    public static class RtfParserTool
    {
        /// <summary>
        /// The root group of the RTF text; text that opens no group is not RTF.
        /// </summary>
        public static IRtfGroup Parse(string rtfText)
        {
            if (rtfText == null || !rtfText.TrimStart().StartsWith("{"))
            {
                throw new RtfException("The text is not RTF: it opens no group.");
            }

            var builder = new RtfParserListenerStructureBuilder();
            new Parser.RtfParser(new IRtfParserListener[] { builder }) { IgnoreContentAfterRootGroup = true }.Parse(new RtfSource(rtfText));
            return builder.StructureRoot;
        }
    }
}

namespace QuareFen.Formats.Rtf.Interpreter
{
    public interface IRtfInterpreterContext
    {
    }
}

namespace QuareFen.Formats.Rtf.Interpreter.Interpreter
{
    public class RtfInterpreterSettings
    {
        public bool IgnoreDuplicatedFonts { get; set; }

        public bool IgnoreUnknownFonts { get; set; }
    }

    public class RtfInterpreterListenerBase : IRtfInterpreterListener
    {
        internal virtual void DocumentInterpreted(IRtfDocument document)
        {
        }

        protected virtual void DoInsertImage(IRtfInterpreterContext context, RtfVisualImageFormat format, int width, int height,
            int desiredWidth, int desiredHeight, int scaleWidthPercent, int scaleHeightPercent, string imageDataHex)
        {
        }
    }

    /// <summary>
    /// Keeps the interpreted document.
    /// </summary>
    public class RtfInterpreterListenerDocumentBuilder : RtfInterpreterListenerBase
    {
        public IRtfDocument Document { get; private set; }

        internal override void DocumentInterpreted(IRtfDocument document)
        {
            Document = document;
        }
    }

    public class RtfInterpreterBase
    {
        private readonly List<IRtfInterpreterListener> listeners = new List<IRtfInterpreterListener>();

        protected RtfInterpreterBase(RtfInterpreterSettings settings)
        {
            Settings = settings;
        }

        public RtfInterpreterSettings Settings { get; }

        public void AddInterpreterListener(IRtfInterpreterListener listener)
        {
            listeners.Add(listener);
        }

        /// <summary>
        /// Makes the group the document and tells each listener of it.
        /// </summary>
        public void Interpret(IRtfGroup rtfDocument)
        {
            var document = new RtfDocument(rtfDocument?.Text ?? string.Empty);
            foreach (var listener in listeners)
            {
                (listener as RtfInterpreterListenerBase)?.DocumentInterpreted(document);
            }
        }
    }

    public class RtfInterpreter : RtfInterpreterBase
    {
        public RtfInterpreter(RtfInterpreterSettings settings)
            : base(settings)
        {
        }
    }
}

namespace QuareFen.Formats.Rtf.Interpreter.Converter.Image
{
    public partial class RtfVisualImageAdapter
    {
        /// <summary>
        /// The pattern of a picture's file name: {0} is its index, {1} its extension with the dot.
        /// </summary>
        public RtfVisualImageAdapter(string imageFileNamePattern)
            : this()
        {
            ImageFileNamePattern = imageFileNamePattern;
        }

        public string ImageFileNamePattern { get; } = "{0}{1}";

        public string ResolveFileName(int index, RtfVisualImageFormat rtfVisualImageFormat)
        {
            return string.Format(ImageFileNamePattern, index, "." + GetImageFormat(rtfVisualImageFormat).ToString().ToLowerInvariant());
        }
    }
}

namespace QuareFen.Formats.Rtf.Converter.Html
{
    public partial class RtfHtmlConvertSettings
    {
        public bool DoNotEscapeText { get; set; }

        public bool IgnoreRtfVisuals { get; set; }

        public string ImagesPath { get; set; }

        public string SpecialCharsRepresentation { get; set; }

        public bool UseDivForParagraphs { get; set; }

        public string GetImageUrl(int index, RtfVisualImageFormat rtfVisualImageFormat)
        {
            var adapter = ImageAdapter as RtfVisualImageAdapter ?? new RtfVisualImageAdapter();
            return adapter.ResolveFileName(index, rtfVisualImageFormat);
        }
    }

    public interface IRtfHtmlStyleConverter
    {
    }

    /// <summary>
    /// Adds no styles of its own.
    /// </summary>
    public class RtfEmptyHtmlStyleConverter : IRtfHtmlStyleConverter
    {
    }

    public partial class RtfHtmlConverter
    {
        public IRtfHtmlStyleConverter StyleConverter { get; set; }
    }
}
