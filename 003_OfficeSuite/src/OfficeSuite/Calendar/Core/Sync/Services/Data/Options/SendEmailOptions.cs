namespace OfficeSuite.Calendar.Core.Sync.Services.Data.Options
{
    /// <summary>
    /// Which emails a dataset operation should send.
    /// </summary>
    public enum SendEmailOptions
    {
        /// <summary>
        /// Do not send any email as a result of this operation.
        /// </summary>
        DontSend,

        /// <summary>
        /// The name that the dataset services use for <see cref="DontSend"/>.
        /// </summary>
        Default = DontSend,

        /// <summary>
        /// Send a normal email if necessary.
        /// </summary>
        SendEmail,

        /// <summary>
        /// Send a normal email only to altered attendees (has to be added/removed).
        /// </summary>
        SendEmailToAlteredAttendeesOnly
    }
}
