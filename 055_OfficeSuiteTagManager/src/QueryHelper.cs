/*
 * Appends URL-escaped key=value pairs to a URI string and keeps any fragment at the end. Both
 * public overloads reject null arguments and then pass their pairs to the private enumerable
 * overload, which does the building.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OfficeSuite.TagManager
{
	/// <summary>
	/// Query helper: append query parameters on URLs
	/// </summary>
	public class QueryHelper
	{
		/// <summary>
		/// Add key=value query string to uri
		/// </summary>
		public string AddQueryString(string uri, string name, string value)
		{
			if (uri == null)
			{
				throw new System.ArgumentNullException(nameof(uri));
			}
			if (name == null)
			{
				throw new System.ArgumentNullException(nameof(name));
			}
			if (value == null)
			{
				throw new System.ArgumentNullException(nameof(value));
			}
			return AddQueryString(uri, new[] { new KeyValuePair<string, string>(name, value) });
		}

		/// <summary>
		/// Adds query string entries on provided uri
		/// </summary>
		/// <param name="uri">string that represents the url</param>
		/// <param name="queryString">Dictionary containing string key and values</param>
		public string AddQueryString(string uri, IDictionary<string, string> queryString)
		{
			if (uri == null)
			{
				throw new ArgumentNullException(nameof(uri));
			}
			if (queryString == null)
			{
				throw new ArgumentNullException(nameof(queryString));
			}
			// The cast is needed to pick the private IEnumerable overload; without it, this call
			// would resolve back to this same method and recurse.
			return AddQueryString(uri, (IEnumerable<KeyValuePair<string, string>>)queryString);
		}

		private string AddQueryString(string uri, IEnumerable<KeyValuePair<string, string>> queryString)
		{
			if (uri == null)
			{
				throw new System.ArgumentNullException(nameof(uri));
			}
			if (queryString == null)
			{
				throw new System.ArgumentNullException(nameof(queryString));
			}
			// The fragment is split off first, so a '?' inside it is not mistaken for an existing
			// query. For example, "a?x=1#f" plus (k, "v w") gives "a?x=1&k=v%20w#f".
			int fragmentIndex = uri.IndexOf('#');
			string uriWithoutFragment = uri;
			string fragment = string.Empty;
			if (fragmentIndex != -1)
			{
				fragment = uri[fragmentIndex..];
				uriWithoutFragment = uri[..fragmentIndex];
			}
			// Choosing '?' or '&' depends only on whether the part before the fragment already
			// holds a '?'.
			bool hasQuery = uriWithoutFragment.IndexOf('?') != -1;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(uriWithoutFragment);
			foreach (KeyValuePair<string, string> item in queryString)
			{
				stringBuilder.Append(hasQuery ? '&' : '?');
				stringBuilder.Append(Uri.EscapeDataString(item.Key));
				stringBuilder.Append('=');
				stringBuilder.Append(Uri.EscapeDataString(item.Value));
				// Every pair after the first is joined with '&'. If there are no pairs, the input
				// comes back unchanged.
				hasQuery = true;
			}
			stringBuilder.Append(fragment);
			return stringBuilder.ToString();
		}
	}
}
