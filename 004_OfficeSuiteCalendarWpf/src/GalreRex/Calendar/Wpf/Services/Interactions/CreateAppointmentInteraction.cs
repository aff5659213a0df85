/*
 * Wraps a Prism interaction request for opening the appointment creator. ShowDialogCommand, when
 * bound and executed, and ShowWindow, when called directly, both raise Request with the
 * notification they are given. Subscribers to Request's Raised event receive that notification and
 * act on it.
 */
using GalreRex.Calendar.Wpf.ViewModels.Appointments;
using GalreRex.Framework.Wpf.Enums;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Organizer.Wpf.Models;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Calendar.Wpf.Services.Interactions
{
    public class CreateAppointmentInteraction : IIteraction<OpenAppointmentCreatorWindowNotification>
    {
        public CreateAppointmentInteraction()
        {
            Request = new InteractionRequest<OpenAppointmentCreatorWindowNotification>();
            ShowDialogCommand = new DelegateCommand<OpenAppointmentCreatorWindowNotification>(ShowWindow);
        }

        public DelegateCommand<OpenAppointmentCreatorWindowNotification> ShowDialogCommand { get; }

        public InteractionRequest<OpenAppointmentCreatorWindowNotification> Request { get; }

        public void ShowWindow(OpenAppointmentCreatorWindowNotification notification)
        {
            // Raise hands the notification only to current Raised subscribers, so if none is
            // attached, nothing happens.
            Request.Raise(notification);
        }
    }
}
