/*
 * Writes error, warning and information messages to the Windows event log under a source name
 * given at construction. Each public method picks an event type and hands the message to the one
 * private Report helper. Report opens an event source on the local machine for that call only, and
 * writes the message as the single insertion string of an event with category and ID zero. Report
 * catches every exception, so callers never see a logging failure.
 */
using System;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Security;
using Windows.Win32.System.EventLog;

namespace QuareFen.Windows;

public sealed class ApplicationEventLogReporter :
    IEventLogReporter
{
    private readonly string sourceName;

    public ApplicationEventLogReporter (string sourceName)
    {
        // A null, empty or whitespace-only name throws here, so Report can rely on a usable source
        // name.
        ArgumentException.ThrowIfNullOrWhiteSpace (sourceName, nameof (sourceName));
        this.sourceName = sourceName;
    }

    public void ReportError (string message)
    {
        Report (REPORT_EVENT_TYPE.EVENTLOG_ERROR_TYPE, message);
    }

    public void ReportWarning (string message)
    {
        Report (REPORT_EVENT_TYPE.EVENTLOG_WARNING_TYPE, message);
    }

    public void ReportInformation (string message)
    {
        Report (REPORT_EVENT_TYPE.EVENTLOG_INFORMATION_TYPE, message);
    }

    private unsafe void Report (REPORT_EVENT_TYPE eventType, string message)
    {
        try
        {
            // A null server name targets the local computer. The using declaration closes the
            // handle when Report returns, so each message registers and releases its own source.
            using var eventSourceHandle = PInvoke.RegisterEventSource ((string)null, sourceName);
            // If registration fails, the message is dropped with no error.
            if (eventSourceHandle.IsInvalid)
            {
                return;
            }

            // Pinning keeps the string's address fixed during the native call. ReportEvent takes
            // an array of string pointers, so the address of one local pointer serves as a
            // one-element array.
            fixed (char* p = message)
            {
                PCWSTR messageArrayItem = p;
                PInvoke.ReportEvent (
                    hEventLog:          new HANDLE (eventSourceHandle.DangerousGetHandle ()),
                    wType:              eventType,
                    wCategory:          0,
                    dwEventID:          0,
                    lpUserSid:          default (PSID),
                    wNumStrings:        1,
                    dwDataSize:         0,
                    lpStrings:          &messageArrayItem,
                    lpRawData:          null);
            }
        }
        catch
        {
            // Event log may not be writable — fail silently
        }
    }
}
