using System;
using System.Net;
using OfficeSuite.Calendar.Meetings.Teams.Data;

namespace OfficeSuite.Calendar.Meetings.Teams.Exceptions
{
    [Serializable]
    public class SchedulerServiceException : Exception
    {
        /// <summary>
        /// Gets the HTTP status code received when scheduling fails.
        /// </summary>
        public MeetingStatusCode? StatusCode { get; set; }

        /// <summary>
        /// Gets the subcode provided by the scheduling service, which is the MeetingErrorSubCode.
        /// </summary>
        public MeetingErrorSubCode? ErrorSubCode { get; set; }

        /// <summary>
        /// Gets telemetry identifier corresponding to the scheduling failure.
        /// </summary>
        public string TelemetryId { get; set; }


        public SchedulerServiceException(HttpStatusCode status, string telemetryId)
        {
            // The numeric HTTP status is cast straight into MeetingStatusCode, so codes without a
            // named member keep their raw number.
            StatusCode = (MeetingStatusCode)status;
            TelemetryId = telemetryId;
        }

        /// <summary>
        /// A null error gives a null message and leaves StatusCode and ErrorSubCode unset; only
        /// TelemetryId is kept.
        /// </summary>
        public SchedulerServiceException(MeetingErrorMessage error, string telemetryId)
            : base(error?.DebugMessage)
        {
            if (error != null)
            {
                StatusCode = error.StatusCode;
                ErrorSubCode = error.ErrorSubCode;
            }

            TelemetryId = telemetryId;
        }

        /// <summary>
        /// Here the message is empty, so the cause is found in the inner exception.
        /// </summary>
        public SchedulerServiceException(MeetingStatusCode status, string telemetryId, Exception innerException)
                    : base(string.Empty, innerException)
        {
            StatusCode = status;
            TelemetryId = telemetryId;
        }

        public override string ToString()
        {
            // TelemetryId and the stack trace are not part of this text.
            return string.Format("Message:{0},StatusCode={1},ErrorSubCode={2}"
                , Message, StatusCode, ErrorSubCode);
        }
    }
}
