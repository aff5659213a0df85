namespace OfficeSuite.Contacts.Wpf
{
    using OfficeSuite.Contacts.Core.Enums;
    using OfficeSuite.Organizer.Common.Data;

    /// <summary>
    /// DTO ("dumb" object without any logic) that unites a few properties of a given item, making it easier to work with them, and supporting them as a unit.
    /// </summary>
    public record ListItemViewContext
    {
        #region Public Properties

        /// <inheritdoc cref="Note"/>
        public Account Account { get; set; }

        /// <inheritdoc cref="Note"/>
        public int Id { get; set; }

        /// <inheritdoc cref="Note"/>
        public ContactListItemIdType Type { get; set; }

        #endregion
    }
}
