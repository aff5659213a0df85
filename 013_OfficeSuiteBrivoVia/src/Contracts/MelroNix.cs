/*
 * Builds form requests for logging an "active" event and for starting and polling file
 * conversions, and leaves transport to inherited helpers. Each method fills a NameValueCollection
 * with Stringify-encoded fields and wraps it with CreateUploadData under a path and command pair.
 * It then calls CallApi, or GetServerResponseAsync for a typed result. The conversion calls attach
 * account and token only when both are non-empty.
 */
using System.Collections.Specialized;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.Events;
using OfficeSuite.BrivoVia.Serialization;

namespace OfficeSuite.BrivoVia.Contracts;

public class MelroNix : BrivoViaApiBase
                              , IMelroNix, IMSEvents, IFileConvert
{
    public MelroNix(string appId, string deviceId, string apiUrl, string apiLang, string clientVersion)
        : base(appId, deviceId, apiUrl, apiLang, clientVersion)
    {
    }

    public Task LogActiveEvent(Dictionary<string, string> eventPayload, CancellationToken cancellationToken)
    {
        // The timestamp is taken when the event is built, not when it is sent.
        Event activeEvent = new Event { Name = "active", Payload = eventPayload, Date = NowInJavaUTC() };
        List<Event> events = new List<Event> { activeEvent };

        NameValueCollection logActiveContent = new NameValueCollection(2);
        logActiveContent["events"] = Stringify(events, BrivoViaJson.Context.ListEvent);
        // The value is the string "true" because form values are strings.
        logActiveContent["nozip"] = "true";

        NameValueCollection uploadData = CreateUploadData("events", "log-events", logActiveContent);
        return CallApi(uploadData, cancellationToken);
    }

    public async Task<FileConvertResult?> StartFileConversion(string? account, string? token, FileConvertRequest request, CancellationToken cancellationToken)
    {
        NameValueCollection content = new NameValueCollection();
        content["request"] = Stringify(request, BrivoViaJson.Context.FileConvertRequest);

        NameValueCollection uploadData;
        // If either credential is null or empty, the overload without credentials is used; for
        // example, account "a" with token "" still sends no credentials.
        if (String.IsNullOrEmpty(account) || String.IsNullOrEmpty(token))
            uploadData = CreateUploadData("fc", "start", content);
        else
            uploadData = CreateUploadData("fc", "start", account, token, content);

        return await GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileConvertResult, cancellationToken);
    }

    public async Task<FileConvertResult?> GetFileConversionStatus(string? account, string? token, string id, CancellationToken cancellationToken)
    {
        NameValueCollection content = new NameValueCollection();
        // The id passes through Stringify with the String type info, like the other content
        // fields, instead of being stored raw.
        content["id"] = Stringify(id, BrivoViaJson.Context.String);

        NameValueCollection uploadData;
        // This follows the same credential rule as StartFileConversion.
        if (String.IsNullOrEmpty(account) || String.IsNullOrEmpty(token))
            uploadData = CreateUploadData("fc", "status", content);
        else
            uploadData = CreateUploadData("fc", "status", account, token, content);

        return await GetServerResponseAsync(uploadData, BrivoViaJson.Context.FileConvertResult, cancellationToken);
    }

    private long NowInJavaUTC()
    {
        // Returns milliseconds since 1970-01-01, with the fraction cut off by the cast; 1.5 s
        // after the epoch gives 1500. Subtracting the two DateTimes compares ticks only, so the
        // epoch's unspecified Kind has no effect.
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }
}
