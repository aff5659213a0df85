using System.ComponentModel;

namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Specifies the type of an activity.
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// Describes an activity without a type.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Describes an information activity.
        /// </summary>
        [Description("Info")]
        Info,

        /// <summary>
        /// Describes a warning activity.
        /// </summary>
        [Description("Warning")]
        Warning,

        /// <summary>
        /// Describes an error activity.
        /// </summary>
        [Description("Error")]
        Error,

        [Description("Sync")]
        Sync
    }
}
