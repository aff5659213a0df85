/*
 * Accepts arguments that may arrive as one URI with a fixed custom scheme, turns that URI's path
 * segments into slash-prefixed arguments for the base parser, and otherwise passes the original
 * arguments through unchanged.
 */
using System;
using System.Collections.Generic;
using MiraLor;
using MiraLor.CommandLine;

namespace PDFCommon.CommandLine
{
    public class PDFCommandLineArgumentsParser : CommandLineArgumentsParser
    {
        public PDFCommandLineArgumentsParser(IUserTemplateDocumentManager docManager) : base(docManager)
        {
        }

        public override Dictionary<string, string> Parse(string[] arguments)
        {
            try
            {
                // Arguments are joined without separators; input that is not an absolute URI
                // throws and falls through to the plain parse.
                var uri = new Uri(string.Concat(arguments));
                if (string.Equals("com.quarefen.pdfextrauwp", uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    var args = new List<string>();
                    foreach (var seg in uri.Segments)
                    {
                        var seg2 = seg.Replace("/", "");
                        // For example, segment "a%20b/" becomes "/a b" after unescaping.
                        var seg3 = "/" + seg2;
                        args.Add(Uri.UnescapeDataString(seg3));
                    }
                    return base.Parse(args.ToArray());
                }
            }
            catch
            {
            }

            return base.Parse(arguments);
        }
    }
}
