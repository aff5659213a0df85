/*
 * Pairs a Prism interaction request for the appointment editor with a command. Executing
 * ShowDialogCommand, or calling ShowWindow, raises Request with the given editor notification, and
 * listeners on Request receive it.
 */
using GalreRex.Calendar.Wpf.ViewModels.Appointments;
using GalreRex.Framework.Wpf.Enums;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Organizer.Wpf.Models;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Calendar.Wpf.Services.Interactions
{
    public class EditAppointmentInteraction : IIteraction<OpenAppointmentEditorWindowNotification>
    {
        public EditAppointmentInteraction()
        {
            Request = new InteractionRequest<OpenAppointmentEditorWindowNotification>();
            ShowDialogCommand = new DelegateCommand<OpenAppointmentEditorWindowNotification>(ShowWindow);
        }

        public DelegateCommand<OpenAppointmentEditorWindowNotification> ShowDialogCommand { get; }

        public InteractionRequest<OpenAppointmentEditorWindowNotification> Request { get; }

        public void ShowWindow(OpenAppointmentEditorWindowNotification notification)
        {
            // If nothing is subscribed to Request, raising it has no visible effect.
            Request.Raise(notification);
        }
    }
}
