/*
 * Defines combinable privilege flags; some members name fixed combinations of the single bits.
 */
namespace GalreRex.Dav.Domain.Enums
{
    using System;

    [Flags]
    public enum UserPrivileges
    {
        None = 0,
        Read = 1,
        WriteProperties = 2,
        WriteContent = 4,
        UnLock = 8,
        ReadAcl = 0x10,
        ReadCurrentUserPrivilegeSet = 0x20,
        WriteAcl = 0x40,
        Bind = 0x80,
        Unbind = 0x100,
        /// <summary>
        /// 0x186 combines WriteProperties, WriteContent, Bind and Unbind, leaving out Read, UnLock
        /// and the ACL bits.
        /// </summary>
        Write = 0x186,
        /// <summary>
        /// Sets the nine lowest bits, Read through Unbind, so ReadFreeBusy and every later bit fall
        /// outside it.
        /// </summary>
        All = 0x1ff,
        ReadFreeBusy = 0x200,
        ScheduleDeliverInvite = 0x400,
        ScheduleDeliverReply = 0x800,
        ScheduleQueryFreeBusy = 0x1000,
        ScheduleSendInvite = 0x2000,
        ScheduleSendReply = 0x4000,
        ScheduleSendFreeBusy = 0x8000,
        /// <summary>
        /// 0x1c00 joins both deliver bits with ScheduleQueryFreeBusy; ScheduleSend's 0xe000 joins
        /// the three send bits.
        /// </summary>
        ScheduleDeliver = 0x1c00,
        ScheduleSend = 0xe000,
        Create = 0x10000,
        Delete = 0x20000,
        Modify = 0x40000,
        Unshare = 0x80000,
        /// <summary>
        /// Later names: writing events needs Write, deleting them Unbind; free/busy is ReadFreeBusy.
        /// </summary>
        WKEY_Write = Write,
        WKEY_UnlockCheckinOthers = Unbind,
        ReadAvailability = ReadFreeBusy
    }
}
