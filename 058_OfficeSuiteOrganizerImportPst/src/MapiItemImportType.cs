namespace OfficeSuite.Organizer.Import.Pst
{
    /// <summary>
    /// How a single MAPI item is handled during import; None means it is skipped. The order is not
    /// used as flags.
    /// </summary>
    internal enum MapiItemImportType
    {
        /// <summary>
        /// The MAPI item is not going to be imported.
        /// </summary>
        None,

        /// <summary>
        /// The MAPI item is going to be imported as a message.
        /// </summary>
        Message,

        /// <summary>
        /// The MAPI item is going to be imported as an appointment.
        /// </summary>
        Appointment,

        /// <summary>
        /// The MAPI item is going to be imported as a contact.
        /// </summary>
        Contact,

        /// <summary>
        /// The MAPI item is going to be imported as a contact list.
        /// </summary>
        DistributionList,

        /// <summary>
        /// The MAPI item is going to be imported as a task.
        /// </summary>
        Task,

        /// <summary>
        /// The MAPI item is going to be imported as a note.
        /// </summary>
        Note,
    }
}
