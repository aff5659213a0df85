/*
 * Reports whether a string parses as an absolute URI with an http or https scheme; relative, null
 * or other-scheme input gives false.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.TagManager
{
	public static class HttpUrlHelper
	{
		public static bool IsValidHttpUrl([NotNullWhen(true)] string url)
		{
			return Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult) 
			       && uriResult != null 
			       && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
		}
	}
}
