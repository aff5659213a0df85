using System.Linq;

namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Specifies how a contacts import will be executed
    /// </summary>
    public enum ImportOptions
    {
        /// <summary>
        /// No choice has been made
        /// </summary>
        None,

        /// <summary>
        /// All duplicated items will be updated with the data of the imported contact
        /// </summary>
        ReplaceDuplicates,

        /// <summary>
        /// All duplications are allowed
        /// </summary>
        AllowDuplicates,

        /// <summary>
        /// All duplicated items will be excluded from the import process
        /// </summary>
        DoNotImportDuplicates,

        /// <summary>
        /// Imported messages join the conversations that already hold their thread
        /// </summary>
        AddMessagesToExistingConversations
    }
}
