namespace QuareFen.Utils
{
    using System;

    public class UrlHelper
    {
        private const char QueryDelimiter = '?';
        private const char ParametersDelimiter = '&';

        /// <summary>
        /// Determines the appropriate delimiter for appending query parameters to the specified URL.
        /// </summary>
        /// <remarks>If the URL does not contain a query string, the method returns the query string
        /// delimiter ('?'). Otherwise, it returns the parameters delimiter ('&amp;'). This is useful when constructing or
        /// modifying URLs programmatically.</remarks>
        /// <param name="url">The URL to evaluate for an existing query string.</param>
        /// <returns>'?' if the URL does not contain a query string; otherwise, '&amp;', indicating that additional query
        /// parameters should be appended using the ampersand delimiter.</returns>
        public static char GetDelimiter(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("URL cannot be null or empty", nameof(url));
            }

            // Any '?' anywhere in the URL counts as an existing query, e.g. "a" gives '?' and
            // "a?x=1" gives '&'.
            return url.IndexOf(QueryDelimiter) >= 0 ? ParametersDelimiter : QueryDelimiter;
        }

        /// <summary>
        /// Appends a query string to the specified URL, ensuring proper delimitation.
        /// </summary>
        /// <remarks>Trailing '?' and '&amp;' characters are trimmed from the URL before the appropriate
        /// delimiter ('?' or '&amp;') is inserted between the URL and the query string. This method does not
        /// URL-encode the query string; ensure it is properly encoded beforehand if needed.</remarks>
        /// <param name="url">The base URL to which the query string will be appended. If null or empty, an
        /// ArgumentException is thrown.</param>
        /// <param name="queryString">The query string to append to the URL. Can be null or empty, in which case
        /// the original URL is returned unchanged.</param>
        /// <returns>A string containing the URL with the specified query string appended. If queryString is
        /// null or empty, returns the original URL.</returns>
        public static string AppendQueryString(string url, string queryString)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("URL cannot be null or empty", nameof(url));
            }

            if (!string.IsNullOrEmpty(queryString))
            {
                // Trailing delimiters are trimmed before choosing one, so "a?" plus "x=1" gives
                // "a?x=1" and "a?b=2&" plus "x=1" gives "a?b=2&x=1". A URL made only of '?' and
                // '&' trims to empty, and GetDelimiter then throws.
                string baseUrl = url.TrimEnd(QueryDelimiter, ParametersDelimiter);

                char delimiter = GetDelimiter(baseUrl);

                return $"{baseUrl}{delimiter}{queryString}";
            }

            // With no query string the URL comes back untrimmed, trailing delimiters included.
            return url;
        }
    }
}
