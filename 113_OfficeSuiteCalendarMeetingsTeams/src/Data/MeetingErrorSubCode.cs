namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    /// <summary>
    /// Possible return code from Skype Teams Meeting APIs
    /// </summary>
    public enum MeetingErrorSubCode
    {
        /// <summary>
        /// Unknown SubError Code
        /// </summary>
        UnKnownErrorCode = -1,

        #region Input Format Error
        /// <summary>
        /// Content type error.
        /// </summary>
        InvalidContentType = 1000,

        /// <summary>
        /// Given request is in invalid json format. Meeting Data must be JSON serializable
        /// </summary>
        InvalidMeetingDataFormat = 1001,

        /// <summary> Subject of given event exceeds the allowed length.
        /// </summary>
        EventSubjectLengthExceedMaximumLimit = 1002,

        /// <summary>
        /// Event name of team contains invalid character.
        /// </summary>
        InvalidCharInEventName = 1003,

        /// <summary>
        /// Event name exceeds allowed length.
        /// </summary>
        EventNameLengthExceedMaximumLimit = 1004,

        /// <summary>
        /// Meeting id provided contains invalid character for given operation.
        /// </summary>
        InvalidCharInMeetingId = 1005,

        /// <summary>
        /// Meeting id provided exceeds allowed length.
        /// </summary>
        MeetingIdLengthExceedMaximumLimit = 1006,

        /// <summary>
        /// Given start time is later than given end time.
        /// </summary>
        StartTimeLaterThanEndTime = 1007,

        /// <summary>
        /// End time is before current time.
        /// </summary>
        InvalidEndTime = 1008,

        /// <summary>
        /// Given Event team member is not valid.
        /// </summary>
        InvalidEventTeamMember = 1009,

        /// <summary>
        /// Given Event team memeber has invalid sip address.
        /// </summary>
        InvalidSipAddressInEventTeamMember = 1010,

        /// <summary>
        /// Given Access level is not supported.
        /// </summary>
        InvalidMeetingAccessLevel = 1011,

        /// <summary>
        /// Attendees provided has some invalid values.
        /// </summary>
        InvalidAttendee = 1012,

        /// <summary>
        /// Organzier provided are invalid
        /// </summary>
        InvalidOrganizer = 1013,

        /// <summary>
        /// Type of meeting is invalid
        /// </summary>
        InvalidMeetingResourceType = 1014,

        /// <summary>
        /// Meeting request parameters does not have all required parameters.
        /// </summary>
        InvalidMeetingRequest = 1015,

        /// <summary>
        /// Accept Language Header value is invalid
        /// </summary>
        InvalidAcceptLanguage = 1016,

        /// <summary>
        /// Invalid value in delegatorSmtpAddress header
        /// </summary>
        InvalidDelegatorSmtpAddress = 1017,

        /// <summary>
        /// Invalid value in delegationLinks header
        /// </summary>
        InvalidRequestorInfo = 1018,
        #endregion Input Format Error

        #region Empty Input Error
        /// <summary>
        /// Empty input request
        /// </summary>
        EmptyMeetingRequest = 2000,

        /// <summary>
        /// Username List is empty or null
        /// </summary>
        EmptyUserNameList = 2001,

        /// <summary>
        /// Possible Values for Meeting Type is empty or null. Please do ignore meeting type for all fields other than Get
        /// </summary>
        EmptyMeetingResourceType = 2002,

        /// <summary>
        /// Event Subject is missing in the request
        /// </summary>
        EmptyEventSubject = 2003,

        /// <summary>
        /// Event Name is empty and required
        /// </summary>
        EmptyEventName = 2004,

        /// <summary>
        /// InstanceType Name is empty and required
        /// </summary>
        InvalidInstanceType = 2005,

        /// <summary>
        /// No active instance is avaliable to join
        /// </summary>
        NoActiveInstnaceAvailableToJoin = 2006,

        /// <summary>
        /// GUID for instance is empty
        /// </summary>
        EmptyInstanceId = 2007,

        /// <summary>
        /// Instance list is empty or null.
        /// </summary>
        EmptyMeetingInstances = 2008,

        /// <summary>
        /// Start time is missing
        /// </summary>
        EmptyEventStartTime = 2009,

        /// <summary>
        /// End time is missing
        /// </summary>
        EmptyEventEndTime = 2010,

        /// <summary>
        /// Team Name for event is missing
        /// </summary>
        EmptyEventTeam = 2011,

        /// <summary>
        /// Event id for the meeting is missing
        /// </summary>
        EmptyMeetingId = 2012,

        /// <summary>
        /// Event Team Member are missing
        /// </summary>
        EmptyEventTeamMember = 2013,

        /// <summary>
        /// Attendees list is empty
        /// </summary>
        EmptyAttendee = 2014,

        /// <summary>
        /// Join url is missing in the request
        /// </summary>
        EmptyJoinUrl = 2015,

        /// <summary>
        /// ETag is missing in the request
        /// </summary>
        EmptyETag = 2016,

        /// <summary>
        /// Organizer is missing in the request
        /// </summary>
        EmptyOrganizer = 2017,

        /// <summary>
        /// Participants is missing in the request
        /// </summary>
        EmptyParticipants = 2018,
        #endregion Empty Input Error

        #region Invalid Operation
        /// <summary>
        /// Event name is not allowed to be modified.
        /// </summary>
        EventNameNotAllowedToBeModified = 3000,

        /// <summary>
        /// Join url is not allowed to be modified.
        /// </summary>
        JoinUrlNotAllowedToBeModified = 3001,

        /// <summary>
        /// Recording option are not allowed to be modified.
        /// </summary>
        RecordingOptionNotAllowedToBeModified = 3002,

        /// <summary>
        /// Can not modify a meeting if he is not part of event team
        /// </summary>
        NotInEventTeam = 3003,

        /// <summary>
        /// Can not modify an event which is not found.
        /// </summary>
        NotFoundEvent = 3004,

        /// <summary>
        /// Can not modify an event which has old events in time
        /// </summary>
        OutdatedEvent = 3005,

        /// <summary>
        /// Can not delete ongoing event on client
        /// </summary>
        CanNotDeleteOngoingEvent = 3006,

        /// <summary>
        /// Organizer is not allowed to create a private event
        /// </summary>
        OrganizerCannotCreatePrivateEvent = 3042,
        #endregion Invalid Operation

        /// <summary>
        /// Failed to create Skypecast Meeting
        /// </summary>
        FailedToCreateSkypeCastMeeting = 4000,

        /// <summary>
        /// Failed to modify skypecast meeting
        /// </summary>
        FailedToModifySkypeCastMeeting = 4001,

        /// <summary>
        /// Failed to delete skypecast meeting.
        /// </summary>
        FailedToDeleteSkypeCastMeeting = 4002,

        /// <summary>
        /// Failed to delete skypecast meeting report
        /// </summary>
        FailedToDeleteSkypeCastMeetingReport = 4003,

        /// <summary>
        /// Failed to delete QNA
        /// </summary>
        FailedToDeleteQna = 4004,

        /// <summary>
        /// Meeting service request failure.
        /// </summary>
        MeetingRequestFailure = 4005,

        /// <summary>
        /// Meeting policy request failure.
        /// </summary>
        MeetingPolicyRequestFailure = 4006,

        /// <summary>
        /// Meeting resource request failure.
        /// </summary>
        MeetingResourceRequestFailure = 4007,

        /// <summary>
        /// Failed to create SkypeCast meeting supportability Id
        /// </summary>
        FailedToCreateSkypeCastMeetingSupportId = 4008,

        /// <summary>
        /// Failed to create QNA service object.
        /// </summary>
        FailedToCreateQnaService = 4009,

        /// <summary>
        /// Failed to get QNA report.
        /// </summary>
        FailedToGetQnaReport = 4010,

        /// <summary>
        /// Failed to refresh Qna
        /// </summary>
        FailedToRefreshQna = 4011,

        /// <summary>
        /// Failed to upload meeting video
        /// </summary>
        FailedToUploadMeetingVideo = 4012,

        /// <summary>
        /// Failed to get Calendar from Outlook client.
        /// </summary>
        FailedToGetCalendarFromOutlook = 4013,

        /// <summary>
        /// Insufficient permission to create a line of business (LOB) teams meeting
        /// </summary>
        CreateMeetingPermissionFailure = 5000,

        /// <summary>
        /// Insufficient permission for modifying the meeting
        /// </summary>
        ModifyMeetingPermissionFailure = 5001,

        /// <summary>
        /// Insufficient permission to create a Freemium Teams meeting
        /// </summary>
        CreateFreemiumMeetingPermissionFailure = 5002,

        /// <summary>
        /// Delegate scheduling teams meeting not allowed
        /// </summary>
        DelegatePermissionNotAllowed = 5003,

        /// <summary>
        /// Looking up user info in AAD failed.
        /// </summary>
        LookUpUserInfoInAADFailed = 6000,

        /// <summary>
        /// Converting User PrincipalName to SIP address.
        /// </summary>
        ConvertUpnToSipFailure = 6001,

        /// <summary>
        /// Converting User PrincipalName to SIP address gives empty result.
        /// </summary>
        ConvertUpnToSipEmptyResultFailure = 6002,

        /// <summary>
        /// Request to get scheduler service liveness down.
        /// </summary>
        GetSchedulerServiceLivenessFailure = 7000,

        /// <summary>
        /// Request to fetch O365NavBar failed.
        /// </summary>
        O365NavBarRequestFailure = 8000,

        /// <summary>
        /// Request to MSNP failed.
        /// </summary>
        MsnpFailure = 9000,

        /// <summary>
        /// Request to MSNP failed because missing dial-in numbers.
        /// </summary>
        MsnpMeetingPropertiesNotFound = 9001,

        /// <summary>
        /// The region domain request failure
        /// </summary>
        RegionDomainRequestFailure = 10000,
    }
}
