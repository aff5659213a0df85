/*
 * Bit flags describing folder state, combined with bitwise OR.
 */
using System;

namespace OfficeSuite.Mail.Common.Enums
{
    [Flags]
    public enum FolderFlags
    {
        None = 0,

        New = 1 << 0,

        Deleted = 1 << 1,

        Hidden = 1 << 2,

        /// <summary>
        /// 12 sets bits 4 and 8, so Temp includes Hidden's bit.
        /// </summary>
        Temp = 12,

        Outbox = 1 << 4
    }
}
