// Stand-in for the Exchange Web Services client: the appointment operations and meeting replies that the suite's Exchange
// calendar upload calls (save, update and delete of an appointment or of one occurrence of a series, accept and decline).
// An appointment keeps the values that are set, as the other items do; every call that would go to a server fails as an
// unreachable server does.
using System;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class Item
    {
        /// <summary>True until the item is saved: the server gives an item its id when it stores it.</summary>
        public bool IsNew => Id == null;

        public bool IsReminderSet { get => Get<bool>(); set => Set(value); }
    }

    public partial class Appointment
    {
        public MeetingResponseType MyResponseType { get => Get<MeetingResponseType>(); set => Set(value); }

        public static Appointment BindToOccurrence(ExchangeService service, ItemId recurringMasterId, int occurrenceIndex, PropertySet propertySet, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Save(FolderId destinationFolderId, SendInvitationsMode sendInvitationsMode, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Delete(DeleteMode deleteMode, SendCancellationsMode sendCancellationsMode, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        /// <summary>A reply that accepts the meeting, or accepts it tentatively; it goes to the server when it is sent or saved.</summary>
        public AcceptDeclineMessage CreateAcceptMessage(bool tentatively)
        {
            return new AcceptDeclineMessage(this, tentatively ? MeetingResponseType.Tentative : MeetingResponseType.Accept);
        }

        public AcceptDeclineMessage CreateDeclineMessage()
        {
            return new AcceptDeclineMessage(this, MeetingResponseType.Decline);
        }
    }

    /// <summary>A reply to a meeting, with the time that the attendee proposes instead.</summary>
    public abstract class CalendarResponseMessage<TMessage> where TMessage : EmailMessage
    {
        public DateTime? ProposedStart { get; set; }
        public DateTime? ProposedEnd { get; set; }

        public CalendarActionResults SendAndSaveCopy(CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public CalendarActionResults Save(CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    /// <summary>The attendee's answer to the appointment that it replies to.</summary>
    public sealed class AcceptDeclineMessage : CalendarResponseMessage<MeetingResponse>
    {
        internal AcceptDeclineMessage(Appointment referenceItem, MeetingResponseType responseType)
        {
            ResponseType = responseType;
        }

        public MeetingResponseType ResponseType { get; }
    }

    public class MeetingResponse : EmailMessage
    {
        public MeetingResponse(ExchangeService service) : base(service)
        {
        }
    }

    /// <summary>What a reply left in the calendar: the appointment as the server then holds it.</summary>
    public sealed class CalendarActionResults
    {
        public Appointment Appointment { get; set; }
    }

    /// <summary>One occurrence of a series, by the series' id and its index in the series.</summary>
    public class AppointmentOccurrenceId : ItemId
    {
        public AppointmentOccurrenceId(string recurringMasterUniqueId, int occurrenceIndex) : base(recurringMasterUniqueId)
        {
        }
    }
}
