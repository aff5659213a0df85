/*
 * Base class for services that act on calendar events. It holds the shared application, window,
 * editor, remover and dialog services for derived classes. Its two helpers resolve the calendar
 * account first and then look up an event dataset or a folder. They return null when the account
 * cannot be resolved or when the lookup finds nothing.
 */
namespace OfficeSuite.Calendar.Wpf.Services;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

internal abstract class ManipulateEventService
{
    protected readonly IApplication application;
    protected readonly IAppointmentWindowFactoryService appointmentWindowFactoryService;
    protected readonly IAppointmentDataEditorService appointmentDataEditorService;
    protected readonly IAppointmentDataRemoverService appointmentDataRemoverService;
    protected readonly ICalendarAppointmentDialogService calendarAppointmentDialogService;

    public ManipulateEventService(IApplication application, IAppointmentWindowFactoryService appointmentWindowFactoryService,
        IAppointmentDataEditorService appointmentDataEditorService, IAppointmentDataRemoverService appointmentDataRemoverService,
        ICalendarAppointmentDialogService calendarAppointmentDialogService)
    {
        this.application = application;
        this.appointmentWindowFactoryService = appointmentWindowFactoryService;
        this.appointmentDataEditorService = appointmentDataEditorService;
        this.appointmentDataRemoverService = appointmentDataRemoverService;
        this.calendarAppointmentDialogService = calendarAppointmentDialogService;
    }

    /// <summary>
    /// Looks up the dataset by the notification's EventId within the notification's own account. A
    /// notification whose account has no calendar account gives null.
    /// </summary>
    protected EventDataset? GetDataset(EventNotificationData eventData)
    {
        EventDataset? dataset = null;
        var account = this.application.GetAccount<ICalendarAccount>(eventData.Account);
        if (account is not null)
            dataset = account.Events.GetEventDataset(eventData.EventId);

        return dataset;
    }

    /// <summary>
    /// folderId is looked up only among the given account's folders. The result is null when that
    /// account has no calendar account.
    /// </summary>
    protected Folder? GetFolder(Account account, ulong folderId)
    {
        Folder? folder = null;
        var sourceAccount = this.application.GetAccount<ICalendarAccount>(account);
        if (sourceAccount is not null)
            folder = sourceAccount.Folders.GetFolder(folderId);

        return folder;
    }
}
