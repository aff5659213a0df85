/*
 * Holds one calendar attendee as an entity that records which properties have been written. Each
 * property has its own bit in PropertyBits. Its getter passes that bit to VerifyPartialRead, and
 * its setter ORs the bit into the inherited modificationBits when the value changes or is set for
 * the first time. HasSynchronizationChanges reads the Address, Role and ParticipationStatus bits
 * of that mask. The copy methods move values through the public setters, so the destination
 * records its own changes, while the internal constructor writes the fields directly with no bits
 * set. CalendarAttendeeLight is a separate plain holder of five values with no change tracking.
 */
using System;
using System.Runtime.CompilerServices;

using OfficeSuite.Calendar.Domain;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;


namespace OfficeSuite.Calendar.Storage.Entities
{
    /// <summary>
    /// Holds plain auto-properties with no partial-read checks and no modification bits, so
    /// assigning them records nothing.
    /// </summary>
    internal class CalendarAttendeeLight
    {
        public Int32 Id
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)] set;
        }

        public String Address
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)] set;
        }

        /// <summary>
        /// Typed Int32 here, while CalendarAttendee.EventId is ulong, so moving a value from that
        /// class into this one needs an explicit narrowing cast.
        /// </summary>
        public Int32 EventId
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)] set;
        }

        public String ParticipationStatus
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)] set;
        }

        public String Role
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)] get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)] set;
        }
    }

    /// <summary>
    /// Every property follows the same pattern: the getter calls VerifyPartialRead with the
    /// property's bit, and the setter calls OnBeforeSetterInvoked and then records the change in
    /// modificationBits.
    /// </summary>
    public class CalendarAttendee : DataItem, ISynchronizableEntity, IHasEventId
    {
        /// <summary>
        /// Single-bit masks, one per tracked property, combined with OR into modificationBits and
        /// passed to the partial-read helpers; each value must stay a distinct power of two or two
        /// properties would share a bit.
        /// </summary>
        private static class PropertyBits
        {
            public const ulong EventId = 2UL;
            public const ulong SyncFlag = 4UL;
            public const ulong LocalVersion = 8UL;
            public const ulong DisplayName = 16UL;
            public const ulong Address = 32UL;
            public const ulong Type = 64UL;
            public const ulong Role = 128UL;
            public const ulong ParticipationStatus = 256UL;
            public const ulong DelegatedTo = 512UL;
            public const ulong DelegatedFrom = 1024UL;
            public const ulong Rsvp = 2048UL;
            public const ulong SentBy = 4096UL;
            public const ulong SchedulingStatus = 8192UL;
            public const ulong SchedulerType = 16384UL;
            public const ulong AttendeeOrder = 32768UL;
        }

        /// <summary>
        /// Backing fields are read and written only through the properties below, apart from the
        /// internal constructor, which assigns them directly.
        /// </summary>
        private ulong eventId;
        private SyncFlag syncFlag;
        private ulong localVersion;
        private string displayName;
        private string address;
        private string type;
        private string role;
        private string participationStatus;
        private string delegatedTo;
        private string delegatedFrom;
        private bool rsvp;
        private string sentBy;
        private string schedulingStatus;
        private string schedulerType;
        private int attendeeOrder;

        public bool HasSynchronizationChanges
        {
            // 416 is 32 | 128 | 256, the Address, Role and ParticipationStatus bits. Setting Role
            // gives 128 & 416 = 128, so this returns true, while changing only DisplayName (16)
            // leaves it false.
            get { return (modificationBits & 416UL) != 0; }
        }

        /// <summary>
        /// These enum wrappers convert through EnumHelper's description strings, and their setters
        /// assign the string property, so they set the same modification bit as a direct string
        /// write.
        /// </summary>
        public CalendarAttendeeType TypeEnum
        {
            get { return EnumHelper.FromDescription<CalendarAttendeeType>(Type); }
            set { Type = EnumHelper.ToDescription<CalendarAttendeeType>(value); }
        }

        public CalendarAttendeeRole RoleEnum
        {
            // Because RoleEnum writes through Role, a role change made here makes
            // HasSynchronizationChanges true.
            get { return EnumHelper.FromDescription<CalendarAttendeeRole>(Role); }
            set { Role = EnumHelper.ToDescription<CalendarAttendeeRole>(value); }
        }

        public ParticipationStatus ParticipationStatusEnum
        {
            // A ParticipationStatus change made through this wrapper also sets bit 256, which
            // HasSynchronizationChanges checks.
            get { return EnumHelper.FromDescription<ParticipationStatus>(ParticipationStatus); }
            set { ParticipationStatus = EnumHelper.ToDescription<ParticipationStatus>(value); }
        }

        public AgentSchedulerType SchedulerTypeEnum
        {
            get { return EnumHelper.FromDescription<AgentSchedulerType>(SchedulerType); }
            set { SchedulerType = EnumHelper.ToDescription<AgentSchedulerType>(value); }
        }

        /// <summary>
        /// Evaluates to 32 | 128 | 256 = 416, the same mask HasSynchronizationChanges tests, cast
        /// to the column enum type.
        /// </summary>
        private const CalendarAttendeeColumn SynchronizableProperties =
            (CalendarAttendeeColumn)(PropertyBits.Address |
            PropertyBits.Role |
            PropertyBits.ParticipationStatus);

        /// <summary>
        /// Together the two calls copy every attendee property except EventId, SyncFlag and
        /// LocalVersion, so the destination keeps its own event link and sync state.
        /// </summary>
        public void CopyTo(CalendarAttendee destination)
        {
            CopySynchronizableProperties(destination);

            CopyNonSynchronizableProperties(destination);
        }

        /// <summary>
        /// Copies eleven values, which is more than the three bits in the synchronizable mask. Each
        /// source read goes through VerifyPartialRead, and each destination write goes through its
        /// setter, so only values that differ, or that are set for the first time, gain a
        /// modification bit on the destination.
        /// </summary>
        public void CopySynchronizableProperties(CalendarAttendee destination)
        {
            destination.Address = Address;
            destination.DelegatedFrom = DelegatedFrom;
            destination.DelegatedTo = DelegatedTo;
            destination.DisplayName = DisplayName;
            destination.ParticipationStatus = ParticipationStatus;
            destination.Role = Role;
            destination.Rsvp = Rsvp;
            destination.SchedulerType = SchedulerType;
            destination.SchedulingStatus = SchedulingStatus;
            destination.SentBy = SentBy;
            destination.Type = Type;
        }

        /// <summary>
        /// AttendeeOrder is the only value copied here. Going through the setter, it marks bit
        /// 32768 on the destination only when the order differs or has not been set before.
        /// </summary>
        public void CopyNonSynchronizableProperties(CalendarAttendee destination)
        {
            destination.AttendeeOrder = AttendeeOrder;
        }

        /// <summary>
        /// Assigns the backing fields without calling the setters, so no bit is ORed into
        /// modificationBits and no partial-read flag is cleared here. The object starts with
        /// whatever tracking state the base constructor leaves.
        /// </summary>
        internal CalendarAttendee(ulong eventId, SyncFlag syncFlag, ulong localVersion, string displayName, string address, string type, string role, string participationStatus, string delegatedTo, string delegatedFrom, bool rsvp, string sentBy, string schedulingStatus, string schedulerType, int attendeeOrder)
        {
            this.eventId = eventId;
            this.syncFlag = syncFlag;
            this.localVersion = localVersion;
            this.displayName = displayName;
            this.address = address;
            this.type = type;
            this.role = role;
            this.participationStatus = participationStatus;
            this.delegatedTo = delegatedTo;
            this.delegatedFrom = delegatedFrom;
            this.rsvp = rsvp;
            this.sentBy = sentBy;
            this.schedulingStatus = schedulingStatus;
            this.schedulerType = schedulerType;
            this.attendeeOrder = attendeeOrder;
        }

        /// <summary>
        /// Leaves every field at its default; values arrive later through the setters, each of
        /// which records its property's bit.
        /// </summary>
        public CalendarAttendee()
            : base()
        {
        }

        public ulong EventId
        {
            get
            {
                // Every getter makes this check with its own bit before returning the field, so a
                // property is never read without passing through VerifyPartialRead first.
                VerifyPartialRead(PropertyBits.EventId);
                return eventId;
            }
            set
            {
                // Every setter calls this hook before it compares or stores anything, so it runs
                // even when the value ends up unchanged.
                OnBeforeSetterInvoked();
                // firstLoad forces a write even when the value equals the current field. For
                // example, setting EventId to 0 on a new item still marks bit 2, although the
                // field already holds 0.
                bool firstLoad = !IsPropertyLoaded(PropertyBits.EventId);
                // A repeated assignment of the current value on an already-loaded property leaves
                // both the field and modificationBits untouched.
                if (value != eventId || firstLoad)
                {
                    // The OR only adds this property's bit; nothing in this class clears bits from
                    // modificationBits.
                    modificationBits |= PropertyBits.EventId;
                    eventId = value;
                    if (firstLoad)
                    {
                        // Runs only on the first write, so later writes skip the partial-read
                        // bookkeeping.
                        ClearPartialReadFlag(PropertyBits.EventId);
                    }
                }
            }
        }

        /// <summary>
        /// Bit 4 is outside the 416 mask, so sync-flag writes never make HasSynchronizationChanges
        /// true.
        /// </summary>
        public SyncFlag SyncFlag
        {
            get
            {
                VerifyPartialRead(PropertyBits.SyncFlag);
                return syncFlag;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.SyncFlag);
                if (value != syncFlag || firstLoad)
                {
                    modificationBits |= PropertyBits.SyncFlag;
                    syncFlag = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.SyncFlag);
                    }
                }
            }
        }

        /// <summary>
        /// LocalVersion uses bit 8, which is also outside the synchronizable mask, and CopyTo does
        /// not copy it.
        /// </summary>
        public ulong LocalVersion
        {
            get
            {
                VerifyPartialRead(PropertyBits.LocalVersion);
                return localVersion;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.LocalVersion);
                if (value != localVersion || firstLoad)
                {
                    modificationBits |= PropertyBits.LocalVersion;
                    localVersion = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.LocalVersion);
                    }
                }
            }
        }

        /// <summary>
        /// DisplayName is copied by CopySynchronizableProperties, but its bit 16 is not part of the
        /// 416 mask.
        /// </summary>
        public string DisplayName
        {
            get
            {
                VerifyPartialRead(PropertyBits.DisplayName);
                return displayName;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.DisplayName);
                if (value != displayName || firstLoad)
                {
                    modificationBits |= PropertyBits.DisplayName;
                    displayName = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Address uses bit 32, one of the three bits HasSynchronizationChanges checks. String !=
        /// compares content, so assigning an equal string, or null over null, records no change.
        /// </summary>
        public string Address
        {
            get
            {
                VerifyPartialRead(PropertyBits.Address);
                return address;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.Address);
                if (value != address || firstLoad)
                {
                    modificationBits |= PropertyBits.Address;
                    address = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.Address);
                    }
                }
            }
        }

        /// <summary>
        /// Type backs TypeEnum; its bit 64 is not in the synchronizable mask.
        /// </summary>
        public string Type
        {
            get
            {
                VerifyPartialRead(PropertyBits.Type);
                return type;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.Type);
                if (value != type || firstLoad)
                {
                    modificationBits |= PropertyBits.Type;
                    type = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Role uses bit 128, which is part of the 416 mask, and is written both directly and
        /// through RoleEnum.
        /// </summary>
        public string Role
        {
            get
            {
                VerifyPartialRead(PropertyBits.Role);
                return role;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.Role);
                if (value != role || firstLoad)
                {
                    modificationBits |= PropertyBits.Role;
                    role = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.Role);
                    }
                }
            }
        }

        /// <summary>
        /// ParticipationStatus uses bit 256, the highest of the three bits in the 416 mask.
        /// </summary>
        public string ParticipationStatus
        {
            get
            {
                VerifyPartialRead(PropertyBits.ParticipationStatus);
                return participationStatus;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.ParticipationStatus);
                if (value != participationStatus || firstLoad)
                {
                    modificationBits |= PropertyBits.ParticipationStatus;
                    participationStatus = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.ParticipationStatus);
                    }
                }
            }
        }

        /// <summary>
        /// DelegatedTo uses bit 512; it is copied as a synchronizable property but does not affect
        /// HasSynchronizationChanges.
        /// </summary>
        public string DelegatedTo
        {
            get
            {
                VerifyPartialRead(PropertyBits.DelegatedTo);
                return delegatedTo;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.DelegatedTo);
                if (value != delegatedTo || firstLoad)
                {
                    modificationBits |= PropertyBits.DelegatedTo;
                    delegatedTo = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.DelegatedTo);
                    }
                }
            }
        }

        /// <summary>
        /// DelegatedFrom uses bit 1024 and follows the same compare-then-mark setter as the other
        /// strings.
        /// </summary>
        public string DelegatedFrom
        {
            get
            {
                VerifyPartialRead(PropertyBits.DelegatedFrom);
                return delegatedFrom;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.DelegatedFrom);
                if (value != delegatedFrom || firstLoad)
                {
                    modificationBits |= PropertyBits.DelegatedFrom;
                    delegatedFrom = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.DelegatedFrom);
                    }
                }
            }
        }

        /// <summary>
        /// Rsvp is the only bool property. On a first load, setting false still marks bit 2048,
        /// because firstLoad overrides the equality test.
        /// </summary>
        public bool Rsvp
        {
            get
            {
                VerifyPartialRead(PropertyBits.Rsvp);
                return rsvp;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.Rsvp);
                if (value != rsvp || firstLoad)
                {
                    modificationBits |= PropertyBits.Rsvp;
                    rsvp = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.Rsvp);
                    }
                }
            }
        }

        /// <summary>
        /// SentBy uses bit 4096 and is copied as a synchronizable property.
        /// </summary>
        public string SentBy
        {
            get
            {
                VerifyPartialRead(PropertyBits.SentBy);
                return sentBy;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.SentBy);
                if (value != sentBy || firstLoad)
                {
                    modificationBits |= PropertyBits.SentBy;
                    sentBy = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.SentBy);
                    }
                }
            }
        }

        /// <summary>
        /// SchedulingStatus uses bit 8192 and is stored as a plain string with no enum wrapper.
        /// </summary>
        public string SchedulingStatus
        {
            get
            {
                VerifyPartialRead(PropertyBits.SchedulingStatus);
                return schedulingStatus;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.SchedulingStatus);
                if (value != schedulingStatus || firstLoad)
                {
                    modificationBits |= PropertyBits.SchedulingStatus;
                    schedulingStatus = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.SchedulingStatus);
                    }
                }
            }
        }

        /// <summary>
        /// SchedulerType uses bit 16384 and is also reached through SchedulerTypeEnum, whose setter
        /// writes through this property.
        /// </summary>
        public string SchedulerType
        {
            get
            {
                VerifyPartialRead(PropertyBits.SchedulerType);
                return schedulerType;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.SchedulerType);
                if (value != schedulerType || firstLoad)
                {
                    modificationBits |= PropertyBits.SchedulerType;
                    schedulerType = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.SchedulerType);
                    }
                }
            }
        }

        /// <summary>
        /// AttendeeOrder uses bit 32768, the highest bit defined, and is the one value copied by
        /// CopyNonSynchronizableProperties.
        /// </summary>
        public int AttendeeOrder
        {
            get
            {
                VerifyPartialRead(PropertyBits.AttendeeOrder);
                return attendeeOrder;
            }
            set
            {
                OnBeforeSetterInvoked();
                bool firstLoad = !IsPropertyLoaded(PropertyBits.AttendeeOrder);
                if (value != attendeeOrder || firstLoad)
                {
                    modificationBits |= PropertyBits.AttendeeOrder;
                    attendeeOrder = value;
                    if (firstLoad)
                    {
                        ClearPartialReadFlag(PropertyBits.AttendeeOrder);
                    }
                }
            }
        }
    }
}
