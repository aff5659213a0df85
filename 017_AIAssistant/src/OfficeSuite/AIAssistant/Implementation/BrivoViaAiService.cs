/*
 * Streams paraphrase and grammar-fix results from an HTTP AI endpoint and counts text tokens
 * locally. ParaphraseAsync and FixGrammarAsync both delegate to DoAsync. DoAsync builds a POST
 * with identity headers and a JSON body, sends it, and passes the response to
 * HandleServerResponseStream. That method reads the body line by line, deserializes each non-empty
 * line and yields every prediction's content until a line flagged as last arrives. Error tokens,
 * non-success status codes and malformed lines surface as ParaphraseException. The headers read
 * AccountId and UserToken at request time, so UserDataChanged affects only requests built after it
 * runs.
 */
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using SharpToken;

namespace OfficeSuite.AIAssistant.Implementation;

using QuareFen.Logging;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Linq;
using QuareFen.Serialization;
using JsonSourceGenerationContext = AIAssistantJsonContext;

public class BrivoViaAiService : IAiService
{
    public BrivoViaAiService(string apiUrl, string accountId, string appId, string userToken, string deviceId)
    {
        this.ApiUrl = apiUrl;
        this.AccountId = accountId;
        this.AppId = appId;
        this.UserToken = userToken;
        this.DeviceId = deviceId;
    }

    /// <summary>
    /// Requests already sent keep the old account and token; only later calls to SetRequestHeaders
    /// see the new values.
    /// </summary>
    public void UserDataChanged(string accountId, string userToken)
    {
        this.AccountId = accountId;
        this.UserToken = userToken;
    }

    public string ApiUrl { get; }
    public string AccountId { get; private set; }
    public string AppId { get; }
    public string UserToken { get; private set; }
    public string DeviceId { get; }
    private static GptEncoding? sharpToken = null;
    /// <summary>
    /// The cl100k_base encoding is built on first use and cached in a static field, so all
    /// instances share one encoding.
    /// </summary>
    private static GptEncoding SharpToken => sharpToken ?? (sharpToken = GptEncoding.GetEncoding("cl100k_base"));
    private const string Tag = "AIParaphrase";

    private const string RateExceededError = "rateExceeded";

    private const string OutOfTokensError = "outOfTokens";

    /// <summary>
    /// A non-empty line resets the counter. Nine blank lines followed by JSON are accepted, but ten
    /// blank lines in a row throw on the tenth.
    /// </summary>
    private const int maxConsecutiveEmptyLines = 10;

    /// <summary>
    /// Every ParaphraseMode value is offered as a template.
    /// </summary>
    private readonly List<ParaphraseMode> _templates = Enum.GetValues(typeof(ParaphraseMode)).Cast<ParaphraseMode>().ToList();

    public List<ParaphraseMode> SupportedTemplates => _templates;

    public List<Language>? SupportedLanguages => null;

    /// <summary>
    /// Sets all required HTTP headers for an AI paraphrase request.
    /// Includes accept type, account, app ID, token, and push token.
    /// </summary>
    private void SetRequestHeaders(HttpRequestMessage request)
    {
        request.Headers.TryAddWithoutValidation("accept", "application/json");
        request.Headers.TryAddWithoutValidation("account", this.AccountId);
        request.Headers.TryAddWithoutValidation("app", this.AppId);
        request.Headers.TryAddWithoutValidation("tkn", this.UserToken);
        request.Headers.TryAddWithoutValidation("pushtkn", this.DeviceId);
    }

    /// <summary>
    /// Builds and sets the JSON request body for the paraphrase request.
    /// Serializes the mode, template, and UTF-8 encoded text into JSON.
    /// </summary>
    private void SetRequestContent(HttpRequestMessage request, string text, AIMode mode, string? template)
    {
        // Json.NET writes a byte array as a base64 string, so the input "hi" is sent as "aGk=".
        // Mode and template are lowercased enum names. A null template, which grammar requests
        // use, is written as JSON null.
        var content = new Dictionary<string, object?> { { "mode", mode.ToString().ToLower() }, { "input", Encoding.UTF8.GetBytes(text) }, { "template", template?.ToLower() } };
        var jsonContent = JsonConvert.SerializeObject(content);
        request.Content = new StringContent(jsonContent);
        request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json");
    }

    /// <summary>
    /// Maps an error token received from the server to the corresponding ParaphraseErrorType.
    /// </summary>
    private static ParaphraseErrorType GetParaphraseError(string errorToken)
    {
        // Matching is exact and case-sensitive. Any other token, including "RateExceeded", falls
        // back to ServerError.
        if (errorToken == RateExceededError)
            return ParaphraseErrorType.RateExceeded;
        if (errorToken == OutOfTokensError)
            return ParaphraseErrorType.OutOfTokens;

        return ParaphraseErrorType.ServerError;
    }

    /// <summary>
    /// Reads the server response as a stream and deserializes each line
    /// as CompletionResult, yielding each token as it arrives.
    /// </summary>
    public static async IAsyncEnumerable<string> HandleServerResponseStream(
        HttpResponseMessage response,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        Log.WriteDebug(Tag, "Started paraphrasing.");
        string? content;
        using var responseStream = await response.Content.ReadAsStreamAsync();
        using var httpReader = new StreamReader(stream: responseStream);
        int consecutiveEmptyLines = 0;
        // If ReadLineAsync returns null at the end of the stream, enumeration finishes normally
        // even though no line flagged as last was seen.
        while (null != (content = await httpReader.ReadLineAsync().DoNotWaitIfCancelled(cancellationToken)))
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Remove the "data: " prefix if it exists
            if (content.StartsWith("data:"))
            {
                content = content.Substring("data:".Length);
            }

            // After stripping, "data: {...}" becomes "{...}". Whitespace-only lines end up empty
            // and count toward the blank-line limit.
            content = content.TrimStart();

            if (string.IsNullOrEmpty(content))
            {
                consecutiveEmptyLines++;
                if (consecutiveEmptyLines >= maxConsecutiveEmptyLines)
                {
                    throw new ParaphraseException(ParaphraseErrorType.ServerError, $"Too many consecutive empty lines received from the server!");
                }

                continue;
            }

            consecutiveEmptyLines = 0;
            // A null result flows through the null-conditional chain and is rejected by the
            // Predictions check below.
            var data = ObjectSerializer.DeserializeFromJson(content, JsonSourceGenerationContext.Default.CompletionResult);
            var errorToken = data?.Error;
            if (!String.IsNullOrEmpty(errorToken))
            {
                Log.WriteError(Tag, $"Error token received from the server: {errorToken}");
                throw new ParaphraseException(GetParaphraseError(errorToken), errorToken + " " + data?.ErrorMessage);
            }

            // If this is the last token, exit the loop
            if (data?.EngineResponse?.Last == true)
            {
                Log.WriteError(Tag, "Last token is reached.");
                break;
            }

            if (data?.EngineResponse?.Predictions == null)
            {
                Log.WriteError(Tag, "Returned response contains null predicitons which was not the last!");
                throw new ParaphraseException(ParaphraseErrorType.ServerError, $"Returned response contains null predicitons which was not the last!");
            }

            // Predictions are yielded one by one. An empty content throws only after the earlier
            // predictions from the same line have already reached the caller.
            foreach (var prediction in data?.EngineResponse?.Predictions)
            {
                var paraphrasedToken = prediction?.Content;
                if (string.IsNullOrEmpty(paraphrasedToken))
                {
                    Log.WriteError(Tag, "Returned response contains null content which was not the last!");
                    throw new ParaphraseException(ParaphraseErrorType.ServerError, $"Returned response contains null content which was not the last!");
                }

                yield return paraphrasedToken;
            }
        }
    }

    public async IAsyncEnumerable<string> ParaphraseAsync(string text, ParaphraseMode mode, string languageCode, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        await foreach (var token in DoAsync(text, AIMode.Paraphrase, mode, cancellationToken).WithCancellation(cancellationToken))
        {
            yield return token;
        }
    }

    public async IAsyncEnumerable<string> FixGrammarAsync(string text, string languageCode, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Grammar requests carry no template.
        await foreach (var token in DoAsync(text, AIMode.Grammar, null, cancellationToken).WithCancellation(cancellationToken))
        {
            yield return token;
        }
    }

    /// <summary>
    /// Main logic for performing a paraphrase request to the AI service.
    /// Sends a POST request, reads the response, and yields generated tokens.
    /// </summary>
    private async IAsyncEnumerable<string> DoAsync(string text, AIMode mode, ParaphraseMode? template, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // A fresh client is created for each request. It is disposed together with the request and
        // the response when enumeration ends or is abandoned.
        using var httpClient = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, ApiUrl);
        // The timeout is set before the first send because HttpClient rejects Timeout changes once
        // it has started a request.
        httpClient.Timeout = TimeSpan.FromMinutes(3); // 3 minutes
        SetRequestHeaders(request);
        SetRequestContent(request, text, mode, template?.ToString());

        // With ResponseHeadersRead the call returns as soon as the headers arrive, so the body can
        // be consumed as a stream while the server is still producing tokens.
        using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        // On failure the body is not read, so the exception message carries only the status code.
        if (!response.IsSuccessStatusCode)
        {
            throw new ParaphraseException(ParaphraseErrorType.HttpError, $"HTTP request failed with status code {response.StatusCode}.");
        }

        await foreach (var token in HandleServerResponseStream(response, cancellationToken).WithCancellation(cancellationToken))
        {
            yield return token;
        }
    }

    public int CountTokens(string text)
    {
        // The count is the number of cl100k_base token ids. It is computed locally without
        // contacting the service.
        var tokenList = SharpToken.Encode(text);
        return tokenList.Count;
    }
}
