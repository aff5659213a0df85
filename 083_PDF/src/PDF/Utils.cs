/*
 * Static helpers. They read an integer from a URI fragment, encode text as a zero-terminated byte
 * array, pair XFA import and export with a packet name, and check whether a page is a simple scan.
 */
using System;
using System.Text;
using vc.cppcli;

namespace PDF
{
	public partial class Utils
	{
		/// <summary>
		/// For example, "#12" gives 12, while "#abc" or an empty fragment give 0. Uri.Fragment
		/// throws InvalidOperationException for a relative URI.
		/// </summary>
		public static int ParseIntFromUriFragment(Uri uri)
		{
			string fragment = uri.Fragment;
			int res = 0;
			if (fragment != null && fragment.Length > 1 && fragment[0] == '#')
			{
				int.TryParse(fragment.Substring(1), out res);
			}
			return res;
		}
		public static byte[] EncodeStringWithDefaultEncoding(string str)
		{
			var encoding = Encoding.Default;
			// Allocates one extra byte for a terminating zero. For example, "abc" in a single-byte
			// encoding gives 4 bytes, with res[3] set to 0.
			var res = new byte[encoding.GetByteCount(str) + 1];
			var n = encoding.GetBytes(str, 0, str.Length, res, 0);
			res[n] = 0;
			return res;
		}
		public static void ExportXfaDataset(Document document, string path)
		{
			ExportXFA(document, path, "datasets");
		}
		public static void ImportXfaDataset(Document document, string path)
		{
			ImportXFA(document, path, "datasets");
		}
		public static void ExportXfaTemplate(Document document, string path)
		{
			ExportXFA(document, path, "template");
		}
		public static void ImportXfaTemplate(Document document, string path)
		{
			ImportXFA(document, path, "template");
		}
		public static void ExportXfaConfig(Document document, string path)
		{
			ExportXFA(document, path, "config");
		}
		public static void ImportXfaConfig(Document document, string path)
		{
			ImportXFA(document, path, "config");
		}
		public static void ExportXfaAdobeForm(Document document, string path)
		{
			ExportXFA(document, path, "form");
		}
		public static void ImportXfaAdobeForm(Document document, string path)
		{
			ImportXFA(document, path, "form");
		}

		/// <summary>Whether the page is a plain scan: one image and no text, which text recognition can read.</summary>
		public static unsafe bool IsSimpleScannedPage(Page page, System.Threading.CancellationToken cancellationToken)
		{
			// Cancellation is checked only once, before the native call; that call itself is not
			// interrupted.
			cancellationToken.ThrowIfCancellationRequested();
			bool result = Module1.PageIsSimpleScan(page.PdfPage());
			GC.KeepAlive(page);
			return result;
		}
	}
}
