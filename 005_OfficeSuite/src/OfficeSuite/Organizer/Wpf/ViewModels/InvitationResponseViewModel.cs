/*
 * Offers accept, tentative and decline choices for an event invitation. Each choice is a
 * ParticipationViewModel that has not yet been answered. Its callback replaces
 * CurrentResponseViewModel with a new view model marked as responded for that state. ClearResponse
 * resets the current response to null.
 */
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class InvitationResponseViewModel : BindableBase
{
    private ParticipationViewModel currentResponseViewModel;

    public InvitationResponseViewModel(EventNotificationData eventData)
    {
        // Each callback captures eventData, so the response it creates refers to the same event as
        // the button.
        AcceptViewModel = new(eventData, AppointmentInviteeStateType.Accepted, hasResponded: false, () => SetCurrentResponse(AppointmentInviteeStateType.Accepted, eventData));
        TentativeViewModel = new(eventData, AppointmentInviteeStateType.Tentative, hasResponded: false, () => SetCurrentResponse(AppointmentInviteeStateType.Tentative, eventData));
        DeclineViewModel = new(eventData, AppointmentInviteeStateType.Declined, hasResponded: false, () => SetCurrentResponse(AppointmentInviteeStateType.Declined, eventData));
    }

    public ParticipationViewModel AcceptViewModel { get; }
    public ParticipationViewModel TentativeViewModel { get; }
    public ParticipationViewModel DeclineViewModel { get; }

    public ParticipationViewModel CurrentResponseViewModel
    {
        get => currentResponseViewModel;
        set => SetProperty(ref currentResponseViewModel, value);
    }

    public void ClearResponse()
    {
        CurrentResponseViewModel = null;
    }


    public void SetCurrentResponse(AppointmentInviteeStateType appointmentInviteeStateType, EventNotificationData eventData)
    {

        // The response view model gets a no-op callback, so acting on an existing answer does
        // nothing further.
        CurrentResponseViewModel = new(eventData, appointmentInviteeStateType, true, () => { });
    }
}
