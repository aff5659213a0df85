/*
 * Turns an RTF string into HTML in three stages: it parses the text into a group tree, interprets
 * that tree into an RTF document, and renders the document with the base64-image converter. A PNG
 * visual image adapter is created for the rendering settings.
 */
using System.Drawing.Imaging;
using QuareFen.Formats.Rtf.Converter.Html;
using QuareFen.Formats.Rtf.Interpreter;
using QuareFen.Formats.Rtf.Interpreter.Converter.Image;
using QuareFen.Formats.Rtf.Logging;
using QuareFen.Formats.Rtf.Parser;
using QuareFen.Formats.Rtf.Parser.Parser;
using QuareFen.Formats.Rtf.Parser.Support;
using ILogger = QuareFen.Formats.Rtf.Logging.ILogger;

namespace OfficeSuite.Mail.Cef.Rtf;

class RtfToHtmlConvertor
{
	public RtfToHtmlConvertor()
	{ }

	public string Convert(string rtf)
	{
		var rtfParserListenerStructureBuilder = new RtfParserListenerStructureBuilder();
		var parser = new RtfParser(new IRtfParserListener[] { rtfParserListenerStructureBuilder });

		// Text after the closing brace of the outermost RTF group is skipped instead of parsed.
		parser.IgnoreContentAfterRootGroup = true;
		parser.Parse(new RtfSource(rtf));

		var rtfRootGroup = rtfParserListenerStructureBuilder.StructureRoot;
		var visualImageAdapter = new RtfVisualImageAdapter(ImageFormat.Png);

		var document = InterpretRtf(rtfRootGroup, visualImageAdapter);
		return ConvertHmtl(document, visualImageAdapter);
	}

	private IRtfGroup ParseRtf(string rtf)
	{
		var rtfParserListenerStructureBuilder = new RtfParserListenerStructureBuilder();
		var parser = new RtfParser(new IRtfParserListener[] { rtfParserListenerStructureBuilder });

		parser.IgnoreContentAfterRootGroup = true;
		parser.Parse(new RtfSource(rtf));

		return rtfParserListenerStructureBuilder.StructureRoot;
	}

	private IRtfDocument InterpretRtf(IRtfGroup rtfStructure, IRtfVisualImageAdapter imageAdapter)
	{
		RtfImageConverter imageConverter = null;

		var interpretedDocument = QuareFen.Formats.Rtf.Interpreter.Support.RtfInterpreterTool.BuildDoc(rtfStructure, new IRtfInterpreterListener[] { imageConverter });
		return interpretedDocument;
	}

	private string ConvertHmtl(IRtfDocument rtfDocument, IRtfVisualImageAdapter imageAdapter)
	{
		var result = String.Empty;

		// Hidden text is dropped, spaces stay ordinary, and visual hyperlinks are not converted.
		// Output is limited to the Content scope, and the empty NewLine keeps the generated HTML
		// free of inserted line breaks.
		var htmlSettings = new RtfHtmlConvertSettings(imageAdapter);
		htmlSettings.IsShowHiddenText = false;
		htmlSettings.UseNonBreakingSpaces = false;
		htmlSettings.ConvertScope = RtfHtmlConvertScope.Content;
		htmlSettings.ConvertVisualHyperlinks = false;
		htmlSettings.NewLine = string.Empty;

		// A NullLogger is passed, so conversion writes no log output.
		var converter = new RtfHtmlConverterWithBase64Images(new NullLogger(), rtfDocument, htmlSettings);
		result = converter.Convert();

		return result;
	}
}
