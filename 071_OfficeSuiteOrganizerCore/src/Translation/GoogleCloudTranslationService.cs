/*
 * Calls the Google Cloud Translation v2 REST service through HttpWebRequest, sending the API key
 * in the query string and JSON bodies with camelCase names. Each public call wraps a Core method:
 * cancellation passes through unchanged, a WebException is logged and becomes TimeoutException
 * when its status is Timeout or InvalidOperationException otherwise, and other exceptions
 * propagate. Requests are aborted when the caller's token is cancelled, and each stage of a
 * translate call is also bounded by the configured timeout. The item and character limits are
 * stored and exposed through properties, with built-in defaults used when the constructor receives
 * zero or less.
 */
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using ILogger = OfficeSuite.Framework.ILogger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Translation
{
    public partial class GoogleCloudTranslationService : IClouldTranslationService
    {
        private const string translateEndpoint = @"https://translation.googleapis.com/language/translate/v2";
        private const string languagesEndpoint = @"https://translation.googleapis.com/language/translate/v2/languages";

        private readonly string apiKey;

        private readonly ILogger logger;

        private readonly int maxArrayElements = 128;

        private readonly int maxCodePoints = 30000;

        /// <summary>
        /// Shared by every serializer here, so TranslateRequest is written as
        /// {"q":[...],"format":"text"} with the lower-case names the service reads.
        /// </summary>
        private static DefaultContractResolver contractResolver = new DefaultContractResolver
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        };

        /// <summary>
        /// Group 1 captures the leading whitespace and group 2 the trailing whitespace; the lazy
        /// middle lets group 2 take all trailing spaces, so "  Hi " gives "  " and " ".
        /// </summary>
        private static readonly Regex whiteSpaceRegex = new Regex(@"^(\s*).*?(\s*)$", RegexOptions.Compiled);

        /// <summary>
        /// Milliseconds; used both as HttpWebRequest.Timeout and as the WithTimeout limit on each
        /// awaited stage of a translate call.
        /// </summary>
        private readonly int requestTimeout = 7000;

        public GoogleCloudTranslationService(ILogger logger, string apiKey, int maxArrayElements, int maxCodePoints, int requestTimeout)
        {
            this.logger = logger;
            this.apiKey = apiKey;
            // A non-positive argument keeps the field's default, so passing 0 for maxArrayElements
            // leaves 128 and passing -1 for requestTimeout leaves 7000.
            this.maxArrayElements = maxArrayElements > 0 ? maxArrayElements : this.maxArrayElements;
            this.maxCodePoints = maxCodePoints > 0 ? maxCodePoints : this.maxCodePoints;
            this.requestTimeout = requestTimeout > 0 ? requestTimeout : this.requestTimeout;
        }

        public int MaxCharacters => maxCodePoints;

        public int MaxArrayElements => maxArrayElements;

        public async Task<IReadOnlyList<QuareFen.Translation.Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken)
        {
            try
            {
                return await SupportedLanguagesCore(langCode, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (WebException ex)
            {
                logger.LogError(ex);
                // Timeout status comes either from the request's own timeout or from WithTimeout,
                // which throws a WebException with that status.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    throw new TimeoutException();
                }
                else
                {
                    throw new InvalidOperationException("Operation cannot be completed, because the call to remote service failed");
                }
            }
        }

        private async Task<IReadOnlyList<QuareFen.Translation.Language>> SupportedLanguagesCore(string langCode, CancellationToken cancellationToken)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(languagesEndpoint + $"?key={apiKey}" + $"&target={langCode}");
            httpWebRequest.Timeout = requestTimeout;
            httpWebRequest.Method = "GET";

            // Cancelling the token calls Abort on the pending request.
            using (WebResponse webResponse = await httpWebRequest.GetResponseAsync().WithCancellationAction(cancellationToken, httpWebRequest.Abort))
            {
                using (var reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    using (var jsonreader = new JsonTextReader(reader))
                    {
                        var serializer = JsonSerializer.Create(new JsonSerializerSettings
                        {
                            ContractResolver = contractResolver
                        });

                        return ParseLanguagesResponse(serializer.Deserialize(jsonreader) as JToken);
                    }
                }
            }
        }

        public async Task<IReadOnlyList<String>> MakeTranslateRequest(
            string fromLanguage, string toLanguage, IReadOnlyList<string> textToTranslate, bool isHtml, CancellationToken cancellationToken)
        {
            try
            {
                return await MakeTranslateRequestCore(fromLanguage, toLanguage, textToTranslate, isHtml, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (WebException ex)
            {
                logger.LogError(ex);
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    throw new TimeoutException();
                }
                else
                {
                    throw new InvalidOperationException("Operation cannot be completed, because the call to remote service failed");
                }
            }
        }

        /// <summary>
        /// Request body: Q carries the texts to translate in order, and Format tells the service
        /// whether to treat them as HTML or plain text.
        /// </summary>
        private class TranslateRequest
        {
            public IEnumerable<string> Q { get; set; }
            public string Format { get; set; }
        }

        public async Task<IReadOnlyList<String>> MakeTranslateRequestCore(
            string fromLanguage, string toLanguage, IReadOnlyList<string> textToTranslate, bool isHtml, CancellationToken cancellationToken)
        {
            // Only the target is required; when fromLanguage is null, the source parameter is left
            // out of the URL.
            Guard.ArgumentIsNotNull(toLanguage);
            StringBuilder url = new StringBuilder();
            url.Append(translateEndpoint);
            url.Append(@"?key=");
            url.Append(apiKey);
            if (fromLanguage != null)
            {
                url.Append(@"&source=");
                url.Append(fromLanguage);
            }

            url.Append(@"&target=");
            url.Append(toLanguage);
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url.ToString());

            httpWebRequest.Timeout = requestTimeout;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            var request = new TranslateRequest { Q = textToTranslate, Format = isHtml ? "html" : "text" };

            IReadOnlyList<string> translatedTexts = null;

            try
            {
                // Cancellation aborts the request, and WithTimeout then caps the wait at
                // requestTimeout; a timed-out stage surfaces as a WebException with Timeout
                // status, which MakeTranslateRequest maps to TimeoutException.
                using (Stream requestStream = await httpWebRequest.GetRequestStreamAsync().WithCancellationAction(cancellationToken, httpWebRequest.Abort).WithTimeout(TimeSpan.FromMilliseconds(requestTimeout), logger))
                {
                    var jsonSerializer = JsonSerializer.Create(new JsonSerializerSettings
                    {
                        ContractResolver = contractResolver
                    });

                    // Disposing the writers flushes the JSON and closes the request stream, which
                    // must happen before the response is requested below.
                    using (var streamWriter = new StreamWriter(requestStream, Encoding.UTF8))
                    {
                        using (var jsonWriter = new JsonTextWriter(streamWriter))
                        {
                            jsonSerializer.Serialize(jsonWriter, request);
                            jsonWriter.Flush();
                        }
                    }

                    using (WebResponse webResponse = await httpWebRequest.GetResponseAsync().WithCancellationAction(cancellationToken, httpWebRequest.Abort).WithTimeout(TimeSpan.FromMilliseconds(requestTimeout), logger))
                    {
                        using (var reader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            using (var jsonreader = new JsonTextReader(reader))
                            {
                                try
                                {
                                    // Any failure while reading or interpreting the body is
                                    // rethrown as InvalidOperationException, with the original as
                                    // the inner exception.
                                    translatedTexts = ParseTranslateResponse(jsonSerializer.Deserialize(jsonreader) as JToken, textToTranslate, isHtml);
                                }
                                catch (Exception ex)
                                {
                                    throw new InvalidOperationException("Server response cannot be parsed", ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // An ArgumentException raised once cancellation has been requested is reported as
                // cancellation instead.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException("Operation was cancelled.", ex);
                }
            }

            return translatedTexts;
        }

        /// <summary>
        /// Puts back leading or trailing whitespace that the translation lost, on each side only
        /// when the source has some and the translation has none. For example, source "  Hello "
        /// with translation "Hola" gives "  Hola ", while source "  Hello" with translation " Hola"
        /// returns " Hola" unchanged.
        /// </summary>
        private string HandleWhiteSpacesIfNeeded(string text, string translatedText)
        {
            string handledSpacesText = translatedText;

            Match textMatch = whiteSpaceRegex.Match(text);
            Match translatedMatch = whiteSpaceRegex.Match(translatedText);

            string preSpaces = string.Empty;
            string postSpaces = string.Empty;

            if (textMatch.Groups[1].Length > 0 && translatedMatch.Groups[1].Length == 0)
            {
                preSpaces = textMatch.Groups[1].Value;
            }

            if (textMatch.Groups[2].Length > 0 && translatedMatch.Groups[2].Length == 0)
            {
                postSpaces = textMatch.Groups[2].Value;
            }

            if (!string.IsNullOrEmpty(preSpaces) || !string.IsNullOrEmpty(postSpaces))
            {
                handledSpacesText = preSpaces + translatedText + postSpaces;
            }

            return handledSpacesText;
        }
    }
}
