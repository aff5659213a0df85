namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    /// <summary>
    /// Internal status code constants. Values are kept similar to http status code, to make it easy to interpret.
    /// </summary>
    public enum MeetingStatusCode : int
    {
        /// <devdoc>
        /// Use this constant only if everything is fine
        /// </devdoc>
        StatusOK = 200,

        /// <summary>
        /// NoContent
        /// </summary>
        NoContent = 204,

        // ErrorStatus
        BadRequest = 400,
        /// <summary>
        /// The 4xx members share the numeric value of the HTTP status they are named after, so a
        /// response status can be cast straight to this enum.
        /// </summary>
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        Timeout = 408,
        Conflict = 409,
        PreConditionFailed = 412,
        TooManyRequests = 429,

        /// <summary>
        /// The 5xx members mirror HTTP server errors; values of 1000 and up are local client-side
        /// failures with no HTTP counterpart.
        /// </summary>
        InternalServerError = 500,
        BadGateway = 502,
        ServiceUnavailable = 503,
        GatewayTimeout = 504,

        /// <summary>
        /// Something went wrong in SchedulerService.Client.
        /// </summary>
        GenericException = 1000,

        /// <summary>
        /// Some problemwhile sending request to actual service.
        /// </summary>
        WebException = 1001,

        /// <summary>
        /// Some problem while sending request to actual service. 
        /// </summary>
        HttpRequestException = 1002,

        /// <summary>
        /// The ADAL dll is missing.
        /// </summary>
        AdalDllMissing = 2000,
    }
}
