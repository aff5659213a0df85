using GalreRex.Mail.Core;
using GalreRex.Organizer.Common.Entities;
using GalreRex.Organizer.Common.Interfaces;
using GalreRex.Organizer.Storage.Entities;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.ViewModels
{
    /// <summary>
    /// Binds a meeting invitation to the account's attendee entry, so the view can send a response
    /// and know whether one is still owed.
    /// </summary>
    public class InvitationViewModel : BindableBase
    {
        private readonly ICalendar calendar;
        private readonly GalreRex.Organizer.Core.IApplication application;
        private readonly Account account;

        public GalreRex.CalculatedProperties.PropertyHelper PropertyHelper { get; private set; }
        public DelegateCommand<bool?> AcceptInvitationCommand { get; set; }
        public DelegateCommand<bool?> TentativeInvitationCommand { get; set; }
        public DelegateCommand<bool?> DeclineInvitationCommand { get; set; }

        public GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight MailMessage { get; set; }

        private IAttendee Attendee { get; set; }
        private ICalendarEvent Event { get; set; }

        public InvitationViewModel(GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight mailMessageViewModel, Account account, ICalendar calendar, GalreRex.Organizer.Core.IApplication application)
        {
            this.MailMessage = mailMessageViewModel;            
            this.calendar = calendar;
            this.application = application;
            this.account = account;
            
            PropertyHelper = new GalreRex.CalculatedProperties.PropertyHelper(OnPropertyChanged);
            AcceptInvitationCommand = new DelegateCommand<bool?>(OnAcceptInvitationExecuted);
            TentativeInvitationCommand = new DelegateCommand<bool?>(OnTentativeInvitationCommandExecuted);
            DeclineInvitationCommand = new DelegateCommand<bool?>(OnDeclineInvitationExecuted);

            var mailAccount = application.GetAccount<IMailAccount>(account);

            // Takes the first event whose attendees include the account's address; if none match,
            // Event and Attendee stay null and NeedAction is false.
            foreach(var item in calendar.Events)
            {
                var attendee = item.Attendees;                
                var attende = FindAttendee(attendee, mailAccount?.MailAddress ?? string.Empty);

                if(attende != null)
                {
                    this.Event = item;
                    this.Attendee = attende;
                    break;
                }
            }

        }
        
        /// <summary>
        /// A null argument sends nothing and does not refresh NeedAction, unlike the accept and
        /// decline handlers, which always raise the change.
        /// </summary>
        private void OnTentativeInvitationCommandExecuted(bool? sendResponse)
        {
            if (sendResponse != null)
            {
                var mailAccount = application.GetAccount<IMailAccount>(account);
                // The same call as accept, with true marking the answer as tentative.
                mailAccount?.AcceptInvitation(new List<GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight>() { (GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight)this.MailMessage }, true);                

                RaisePropertyChanged(nameof(NeedAction));
            }
        }

        private void OnDeclineInvitationExecuted(bool? sendResponse)
        {
            if (sendResponse != null)
            {
                var mailAccount = application.GetAccount<IMailAccount>(account);
                mailAccount?.DeclineInvitation(new List<GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight>() { (GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight)this.MailMessage });
            }

			RaisePropertyChanged(nameof(NeedAction));
		}

        private void OnAcceptInvitationExecuted(bool? sendResponse)
        {
            if(sendResponse != null)
            {
                var mailAccount = application.GetAccount<IMailAccount>(account);
                mailAccount?.AcceptInvitation(new List<GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight>() { (GalreRex.Mail.Storage.Entities.IMailMessageSummaryLight)this.MailMessage }, false);                
            }
			RaisePropertyChanged(nameof(NeedAction));
        }

        private IAttendee FindAttendee(IEnumerable<IAttendee> attendees, string mailAddress)
        {
            foreach(var attendee in attendees)
            {
                // Matches the address against CommonName after trimming, ignoring case. A null
                // CommonName throws.
                if(attendee.CommonName.Trim().Equals(mailAddress, System.StringComparison.OrdinalIgnoreCase))
                {
                    return attendee;
                }
            }

            return null;
        }

        /// <summary>
        /// True only when a response was requested, the status is NEEDS-ACTION or missing, and the
        /// message is not answered, deleted or flagged.
        /// </summary>
        public bool NeedAction
        {
            get
            {
                if(Attendee?.Rsvp == true)
                {
                    // The != false test also accepts a null status as still needing action.
                    if(Attendee.ParticipationStatus?.Equals("NEEDS-ACTION", System.StringComparison.OrdinalIgnoreCase) != false)
                    {
                        return ((MailMessage.ClientFlags & MessageFlags.Answered) != 0 || (MailMessage.ClientFlags & MessageFlags.Deleted) != 0 || (this.MailMessage.ClientFlags & MessageFlags.Flagged) != 0) ? false : true;                        
                    }
                }

                return false;
            }
        }

    }
}
