/*
 * Joins a base URL, path segments and a query string built elsewhere, such as by
 * ParametersBuilder, into one address. Both Build overloads reject null, empty or whitespace-only
 * URLs with ArgumentNullException and strip trailing '/' before appending.
 */
using System;
using System.Text;

namespace MiraLor.OfficeSuiteUrl
{
    public class UrlBuilder
    {
        private const char SegmentDelimeter = '/';
        private const char QueryDelimeter = '?';
        private const char ParametersDelimiter = '&';

        /// <param name="segments">separated by '/'</param>
        /// <param name="queryParams">separated by '&'; may include '?' before params string start</param>
        public string Build(string baseUrl, string[] segments, string queryParams)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            var url = new StringBuilder(baseUrl.TrimEnd(SegmentDelimeter));
            var urlEnding = string.Join(SegmentDelimeter.ToString(), segments);

            url.Append(SegmentDelimeter).Append(urlEnding).Append(QueryDelimeter).Append(queryParams?.TrimStart(QueryDelimeter));
            return url.ToString();
        }

        /// <param name="url">separated by '/'; may include '?' between main url and params string</param>
        /// <param name="queryParams">separated by '&'</param>
        public string Build(string url, string queryParams)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException(nameof(url));
            }

            var updUrl = new StringBuilder(url.TrimEnd(SegmentDelimeter));
            if (url.Contains(QueryDelimeter))
            {
                updUrl.Append(ParametersDelimiter);
            }
            else
            {
                updUrl.Append(QueryDelimeter);
            }

            updUrl.Append(queryParams);
            return updUrl.ToString();
        }
    }
}
