/*
 * Base for clients of a JSON-over-HTTP account service. Callers build a form with
 * CreateUploadData, which adds the shared path, command, app, pushtkn, lang and gdpr fields and
 * optionally tkn and account. They send it through CallApi or GetServerResponseAsync, which post
 * it with a WebClient on a pool thread and log the request and response. Both throw
 * ServerCodeErrorException when the reply carries a code field, and otherwise decode the reply's
 * result string, loosely through Parse or as a given type.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia.Errors;
using QuareFen.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiraLor.BrivoVia
{
    internal class BrivoViaApiBase
    {
        private readonly string _appId;

        private readonly string _apiUrl;
        protected string _apiLang;
        private readonly bool _isGDPRCompliant;

        protected static readonly string TAG = "BrivoViaAPI";

        /// <summary>
        /// Sent as pushtkn on every later request; DeviceId can replace it after construction.
        /// </summary>
        private string _deviceId;

        public BrivoViaApiBase(string appId, string deviceId, string apiUrl, string apiLang)
        {
            _appId = appId;
            _deviceId = deviceId;
            _apiUrl = apiUrl;
            _apiLang = apiLang;
            // Never changed afterwards, so every request carries gdpr set to the serialized true.
            _isGDPRCompliant = true;
        }

        public string DeviceId
        {
            get => _deviceId;
            set => _deviceId = value;
        }

        public bool IsGDPRCompliant => _isGDPRCompliant;

        /// <summary>
        /// Serializes with Json.NET, under the wire names of the account service's data classes
        /// (SystemTextJsonContractResolver); a bool becomes "true" or "false", which is what the
        /// "gdpr" parameter carries.
        /// </summary>
        protected string Stringify(object obj)
        {
            return JsonConvert.SerializeObject(obj, SystemTextJsonContractResolver.Settings);
        }

        protected JToken ParseObject(string resultStr)
        {
            return JObject.Parse(resultStr);
        }

        protected string ParseString(string resultStr)
        {
            return JsonConvert.DeserializeObject<string>(resultStr);
        }

        protected long ParseLong(string resultStr)
        {
            return JsonConvert.DeserializeObject<long>(resultStr);
        }

        protected double ParseDouble(string resultStr)
        {
            return JsonConvert.DeserializeObject<double>(resultStr);
        }

        /// <summary>
        /// Tries the readings in a fixed order (object, integer, double, then JSON string) and
        /// returns the first that parses. For example, "42" fails as an object and comes back as a
        /// boxed long 42; text that fits none of them ends in BadResponseException carrying it.
        /// </summary>
        protected object Parse(string resultStr)
        {
            try
            {
                return ParseObject(resultStr);
            }
            catch (Exception)
            { }

            try
            {
                return ParseLong(resultStr);
            }
            catch (Exception)
            { }

            try
            {
                return ParseDouble(resultStr);
            }
            catch (Exception)
            { }

            try
            {
                return ParseString(resultStr);
            }
            catch (Exception)
            { }

            throw new BadResponseException(resultStr);
        }

        /// <summary>
        /// Returns the decoded result as object, or null when the reply has no result field. The
        /// result field holds a JSON string that Parse reads a second time; any failure there is
        /// wrapped in BadResponseException with the whole reply.
        /// </summary>
        protected Task<object> CallApi(NameValueCollection parameters, CancellationToken cancelationToken)
        {
            return Task.Run(
                async () =>
                {
                    using (var client = new WebClient())
                    {
                        var path = parameters["path"];
                        var command = parameters["command"];
                        LogRequest(path, command, parameters);
                        var responseStr = await GetResponseStringAsync(client, parameters, cancelationToken).ConfigureAwait(false);
                        LogResponse(responseStr);

                        var result = JObject.Parse(responseStr);
                        CheckForErrorAndThrow(result, path + "/" + command);

                        try
                        {
                            if (result["result"] != null)
                            {
                                var resultStr = result["result"].Value<string>();
                                return Parse(resultStr);
                            }
                            return null;
                        }
                        catch (Exception e)
                        {
                            throw new BadResponseException(responseStr, e);
                        }
                    }
                });
        }

        /// <summary>
        /// Same round trip as CallApi, but the result string is deserialized straight into TResult
        /// with the shared serializer settings. A token already cancelled keeps the task from
        /// starting, a cancel after the reply arrives discards the value, and a cancel during the
        /// upload surfaces as OperationCanceledException.
        /// </summary>
        protected Task<TResult> GetServerResponseAsync<TResult>(NameValueCollection parameters, CancellationToken cancelationToken)
        {
            return Task.Run(
                async () =>
                {
                    try
                    {
                        using (var client = new WebClient())
                        {
                            var path = parameters["path"];
                            var command = parameters["command"];

                            LogRequest(path, command, parameters);
                            var responseStr = await GetResponseStringAsync(client, parameters, cancelationToken).ConfigureAwait(false);
                            LogResponse(responseStr);

                            var result = JObject.Parse(responseStr);
                            CheckForErrorAndThrow(result, path + "/" + command);

                            var rezult = GetResult<TResult>(result);

                            cancelationToken.ThrowIfCancellationRequested();

                            return rezult;
                        }
                    }
                    catch (WebException webEx)
                    {
                        // CancelAsync, hooked up in GetResponseStringAsync, makes the upload fail
                        // with this status.
                        if (webEx.Status == WebExceptionStatus.RequestCanceled)
                        {
                            throw new OperationCanceledException("Operation was cancelled!", webEx);
                        }
                        throw;
                    }
                }, cancelationToken);
        }

        /// <summary>
        /// Expects result to hold the JSON text of a TResult, e.g. a result of 5 yields 5 for
        /// TResult long.
        /// </summary>
        protected TResult GetResult<TResult>(JToken jresult)
        {
            return JsonConvert.DeserializeObject<TResult>(jresult["result"].Value<string>(), SystemTextJsonContractResolver.Settings);
        }

        /// <summary>
        /// Renders one key: 'value' line per key, e.g. path events becomes path: 'events' plus a
        /// newline; a key with several values shows them comma-joined, as the NameValueCollection
        /// indexer returns them.
        /// </summary>
        protected string CollectionAsString(NameValueCollection pAll)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var key in pAll)
            {
                sb.Append((string)key);
                sb.Append(": '");
                sb.Append(pAll[(string)key]);
                sb.Append("'\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reads milliseconds since the Unix epoch: null or empty yields the epoch itself, and
        /// "1500" yields the epoch plus 1.5 seconds. The result's Kind stays unspecified.
        /// </summary>
        protected DateTime ParseDateTime(string time)
        {
            long milliseconds = 0;
            if (!string.IsNullOrEmpty(time))
            {
                milliseconds = long.Parse(time);
            }
            return new DateTime(1970, 1, 1).AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Treats the value as an offset in milliseconds from the local current time, so "60000"
        /// means one minute from now.
        /// </summary>
        protected DateTime ParseRelativeDateTime(string time)
        {
            var milliseconds = long.Parse(time);
            return DateTime.Now.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Any code field in the reply, whatever its value, counts as a server error; the payload
        /// is attached only when it is a JSON object.
        /// </summary>
        protected void CheckForErrorAndThrow(JToken result, string command)
        {
            var code = result["code"];
            if (code != null)
            {
                throw new ServerCodeErrorException(code.Value<string>(), command)
                {
                    Payload = (result["payload"] as JObject)?.ToObject<ServerCodeErrorPayload>()
                };
            }
        }

        /// <summary>
        /// Throws NotLoggedError when either credential is null or empty; nothing is checked with
        /// the server.
        /// </summary>
        protected void CheckLogedInAndThrow(string account, string token)
        {
            if (string.IsNullOrEmpty(account)
                || string.IsNullOrEmpty(token))
            {
                throw new NotLoggedError();
            }
        }

        /// <summary>
        /// Copies the caller's parameters into a new collection so theirs stays unchanged, then
        /// writes the shared fields over any same-named keys and sets tkn and account last. Null
        /// parameters give a collection holding only these fields.
        /// </summary>
        protected NameValueCollection CreateUploadData(string path, string command, string account, string token, NameValueCollection parameters)
        {
            NameValueCollection uploadData;
            if (parameters != null)
            {
                uploadData = new NameValueCollection(parameters.Count + 1, parameters);
            }
            else
            {
                uploadData = new NameValueCollection(10);
            }
            SetParameters(uploadData, path, command);

            uploadData["tkn"] = token;
            uploadData["account"] = account;

            return uploadData;
        }

        protected NameValueCollection CreateUploadData(string path, string command, NameValueCollection parameters)
        {
            NameValueCollection uploadData;
            if (parameters != null)
            {
                uploadData = new NameValueCollection(parameters.Count + 1, parameters);
            }
            else
            {
                uploadData = new NameValueCollection(10);
            }
            SetParameters(uploadData, path, command);

            return uploadData;
        }

        private void SetParameters(NameValueCollection uploadData, string path, string command)
        {
            uploadData["path"] = path;
            uploadData["command"] = command;
            uploadData["app"] = _appId;
            uploadData["pushtkn"] = _deviceId;
            uploadData["lang"] = _apiLang;
            uploadData["gdpr"] = Stringify(IsGDPRCompliant);
        }

        /// <summary>
        /// Posts the form to the API URL, encoding the form and decoding the reply bytes as UTF-8.
        /// The cancel hook exists only while the upload is awaited, so a later cancel no longer
        /// touches the client.
        /// </summary>
        protected async Task<string> GetResponseStringAsync(WebClient client, NameValueCollection uploadData, CancellationToken cancelationToken)
        {
            client.Encoding = Encoding.UTF8;

            var uploadTask = client.UploadValuesTaskAsync(_apiUrl, uploadData);
            byte[] responseBytes;
            using (cancelationToken.Register(() => { client.CancelAsync(); }))
            {
                responseBytes = await uploadTask;
            }

            return Encoding.UTF8.GetString(responseBytes);
        }

        private void LogRequest(string path, string command, NameValueCollection pAll)
        {
            // Masks the token in a copy, so the collection that is actually sent keeps the real
            // tkn.
            var logged = new NameValueCollection(pAll);
            if (logged["tkn"] != null)
            {
                logged["tkn"] = "***";
            }
            Log.WriteDebug(TAG, "Call Api {0}/{1} on {3}\nwith parameters:\n{2}", path, command, CollectionAsString(logged), _apiUrl);
        }

        private void LogResponse(string responseStr)
        {
            Log.WriteDebug(TAG, "Result: {0}", responseStr);
        }
    }
}
