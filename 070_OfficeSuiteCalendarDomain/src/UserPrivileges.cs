/*
 * Access privileges as single bits combined with bitwise OR, plus named aggregates that
 * pre-combine groups of those bits.
 */
using System;

namespace OfficeSuite.Calendar.Domain
{
    [Flags]
    public enum UserPrivileges
    {
        None = 0,
        Read = 1,
        WriteProperties = 2,
        WriteContent = 4,
        UnLock = 8,
        ReadAcl = 16,
        ReadCurrentUserPrivilegeSet = 32,
        WriteAcl = 64,
        Bind = 128,
        Unbind = 256,
        //aggregate
        Write = WriteProperties + WriteContent + Bind + Unbind,
        /// <summary>
        /// This totals 511, every bit below 512, so ScheduleDeliver, ScheduleSend and ReadFreeBusy
        /// are all left out.
        /// </summary>
        All = Read + WriteProperties + WriteContent + UnLock + ReadAcl + ReadCurrentUserPrivilegeSet + WriteAcl + Bind + Unbind,

        ReadFreeBusy = 512,
        ScheduleDeliverInvite = 1024,
        ScheduleDeliverReply = 2048,
        ScheduleQueryFreeBusy = 4096,
        ScheduleSendInvite = 8192,
        ScheduleSendReply = 16384,
        ScheduleSendFreeBusy = 32768,
        /// <summary>
        /// 1024+2048+4096 = 7168, so the ScheduleQueryFreeBusy bit is included.
        /// </summary>
        ScheduleDeliver = ScheduleDeliverInvite + ScheduleDeliverReply + ScheduleQueryFreeBusy,
        ScheduleSend = ScheduleSendInvite + ScheduleSendReply + ScheduleSendFreeBusy,
    }
}
