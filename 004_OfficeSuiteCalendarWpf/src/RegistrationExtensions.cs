using System;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.DataVirtualization;
using OfficeSuite.Calendar.Wpf.Dialogs;
using OfficeSuite.Calendar.Wpf.ScheduleView.Services;
using OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf.Services.Appointments;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Alarms;
using OfficeSuite.Calendar.Wpf.Settings;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Sort = OfficeSuite.Organizer.Wpf.DataVirtualization.Sort;

namespace OfficeSuite.Calendar.Wpf
{
    /// <summary>
    /// Container registrations for the calendar user interface, in the form of mail's.
    /// </summary>
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Registers the calendar shell, its search layout and the search list's factories; returns the
        /// same collection for chaining.
        /// </summary>
        internal static IServiceCollection AddCalendarPresentationServices(this IServiceCollection services)
        {
            services.AddSingleton<CalendarShellViewModel>();
            services.AddSingleton<CalendarSearchLayoutViewModel>();
            services.AddSingleton<ICalendarDatasetEventListener, CalendarDatasetEventListener>();

            // The calendar folder tree: its event stream under the calendar account key (the tree view and the folders'
            // data source share it), and the factories of its data sources, nodes and folder view models, as the contacts'.
            const string treeRegistryKey = nameof(OfficeSuite.Organizer.Common.Enums.AccountType.Calendar);
            OfficeSuite.Organizer.Core.ObservableRegistrationExtensions.AddSingletonObservableSubjectRegistration<Organizer.Wpf.Controls.TreeView.TreeEventArgs>(services, treeRegistryKey);
            services.AddTransient<Func<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>, Controls.TreeView.CalendarAccountItemViewModel, Controls.TreeView.CalendarAccountItemNode>>(provider => (observer, viewModel) =>
                provider.GetService<Controls.TreeView.CalendarAccountItemNode>(
                    DependencyOverride.With(observer),
                    DependencyOverride.With(viewModel),
                    DependencyOverride.With<System.Collections.Generic.IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>>(new Controls.TreeView.CalendarAccountItemNodeComparer())));
            services.AddTransient<Func<OfficeSuite.Organizer.Core.IAccount, Controls.TreeView.CalendarAccountItemsDataSource>>(provider => account =>
                provider.GetService<Controls.TreeView.CalendarAccountItemsDataSource>(
                    DependencyOverride.With(provider.GetService<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(treeRegistryKey)),
                    DependencyOverride.With(account as ICalendarAccount),
                    DependencyOverride.With<System.Collections.Generic.IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>>(new Controls.TreeView.CalendarAccountItemNodeComparer())));
            services.AddTransient<Func<ICalendarAccount, Folder, bool, Controls.TreeView.CalendarFolderViewModel>>(provider => (account, folder, isObserverEnabled) =>
                provider.GetService<Controls.TreeView.CalendarFolderViewModel>(
                    DependencyOverride.With(provider.GetService<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(treeRegistryKey)),
                    DependencyOverride.With(account),
                    DependencyOverride.With(folder),
                    ConstructorParameterOverride.With(nameof(isObserverEnabled), isObserverEnabled)));
            services.AddTransient<Func<ICalendarAccount, Folder, bool, Controls.TreeView.CalendarAccountRootViewModel>>(provider => (account, folder, isObserverEnabled) =>
                provider.GetService<Controls.TreeView.CalendarAccountRootViewModel>(
                    DependencyOverride.With(provider.GetService<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(treeRegistryKey)),
                    DependencyOverride.With(account),
                    DependencyOverride.With(folder),
                    ConstructorParameterOverride.With(nameof(isObserverEnabled), isObserverEnabled)));

            // The shell's schedule: the active calendar folder that the shell and its schedule share, the occurrences that it loads, its day and month views, the work hours and its saved view.
            services.AddSingleton<IScheduleViewCalendarActiveFolderContext, ScheduleViewAccountContext>();
            services.AddSingleton<IOccurrenceLoader, OccurrenceLoader>();
            services.AddSingleton<IOccurrenceFactory, OccurrenceFactory>();
            services.AddTransient<IDaysViewModel, DaysViewModel>();
            services.AddTransient<IMonthsViewModel, MonthsViewModel>();
            services.AddSingleton<OfficeSuite.Organizer.Common.IWorkShiftService, OfficeSuite.Organizer.Common.WorkShiftService>();
            services.AddSingleton<ICalendarApplicationSettings, CalendarApplicationSettings>();

            services.AddTransient<Func<SearchFolder, SortDirection, SortType, CalendarSearchResultsViewModel>>(c => (searchFolder, sortDirection, sortType) =>
                c.GetService<CalendarSearchResultsViewModel>(
                    DependencyOverride.With(searchFolder),
                    DependencyOverride.With(sortDirection),
                    DependencyOverride.With(sortType)));

            // As mail's list: a manager is handed out initialized.
            services.AddTransient<Func<AppointmentLightViewModelFactory, ListQueryOptions, Sort, IVirtualCollectionViewManager>>(
                provider => (appointmentLightViewModelFactory, queryOptions, sort) =>
                {
                    var manager = provider.GetService<AppointmentsVirtualCollectionViewManager>(
                        DependencyOverride.With(DateTime.Today),
                        DependencyOverride.With(appointmentLightViewModelFactory),
                        DependencyOverride.With(queryOptions),
                        ConstructorParameterOverride.With("primarySort", sort),
                        DependencyOverride.With<IQueryBuilder>(new CalendarQueryBuilder()));
                    manager.Initialize();
                    return manager;
                });

            services.AddTransient<IQueryOptionsFilter<AppointmentLight>, CalendarQueryOptionsFilter>();

            // The shell's alarms: one view model per alarm, and the relative times that it shows.
            services.AddTransient<Func<IAlarmViewModelConfigurationService, AlarmViewModel>>(provider => configuration =>
                provider.GetService<AlarmViewModel>(ConstructorParameterOverride.With("configuration", configuration)));
            services.AddSingleton<IDateTimeFormatterService, OfficeSuite.Organizer.Core.Services.DateTimeFormatterService>();
            // The reminders window's service (the status bars and the program's start read it) and the Organizer's player of the reminder sound.
            services.AddSingleton<IAlarmsWindowService, OfficeSuite.Calendar.Wpf.Services.Alarms.AlarmsWindowService>();
            services.AddSingleton<OfficeSuite.Organizer.Common.Interfaces.ISoundPlayer, OfficeSuite.Organizer.App.Media.SoundPlayer>();

            // The event windows: their factory and the analytics that they send, the recurrence and delete dialogs and the event store's editors that it works through, the services that open them, the event editor's factory, and the delegates that it builds from.
            services.AddSingleton<IAppointmentWindowFactoryService, AppointmentWindowFactoryService>();
            services.AddSingleton<OfficeSuite.Calendar.Wpf.Analytics.IAppointmentEditorAnalyticsService, OfficeSuite.Calendar.Wpf.Analytics.AppointmentEditorAnalyticsService>();
            services.AddSingleton<OfficeSuite.Calendar.Wpf.Analytics.IFreeBusyAnalyticsService, OfficeSuite.Calendar.Wpf.Analytics.FreeBusyAnalyticsService>();
            services.AddSingleton<ICalendarAppointmentDialogService, CalendarAppointmentDialogService>();
            services.AddSingleton<IAppointmentDataCreatorService, AppointmentDataCreatorService>();
            services.AddSingleton<IAppointmentDataEditorService, AppointmentDataEditorService>();
            services.AddSingleton<IAppointmentDataRemoverService, AppointmentDataRemoverService>();
            services.AddSingleton<ICalendarEventEditor, CalendarEventEditor>();
            services.AddSingleton<ICalendarEventRemover, CalendarEventRemover>();
            services.AddSingleton<ICalendarEventForwarder, CalendarEventForwarder>();
            services.AddSingleton<ICalendarEventNewTimeProposer, CalendarEventNewTimeProposer>();
            services.AddSingleton<ICalendarEventCreator, CalendarEventCreator>();
            services.AddSingleton<ICalendarFileOpener, CalendarFileOpener>();
            services.AddSingleton<OfficeSuite.Calendar.Wpf.WindowServices.ICalendarPickerWindowService, OfficeSuite.Calendar.Wpf.WindowServices.CalendarPickerWindowService>();
            services.AddSingleton<IAppointmentViewModelFactory, AppointmentViewModelFactory>();
            services.AddSingleton<IAppointmentProposeNewTimeViewModelFactory, AppointmentViewModelFactory>();
            services.AddTransient<IInviteeViewModelStateManager, InviteeViewModelStateManager>();
            services.AddTransient<Func<IAppointmentViewModelStateService, AppointmentViewModel>>(provider => stateService =>
                provider.GetService<AppointmentViewModel>(DependencyOverride.With(stateService)));
            services.AddTransient<Func<AppointmentDataViewModel, AppointmentProposeNewTimeViewModel>>(provider => appointmentData =>
                provider.GetService<AppointmentProposeNewTimeViewModel>(DependencyOverride.With(appointmentData)));
            services.AddTransient<Func<AppointmentDataViewModel, AppointmentSchedulingAssistantViewModel>>(provider => appointmentData =>
                provider.GetService<AppointmentSchedulingAssistantViewModel>(DependencyOverride.With(appointmentData)));
            services.AddTransient<Func<AppointmentTimeViewModel>>(provider => () => provider.GetService<AppointmentTimeViewModel>());
            services.AddTransient<Func<CalendarEvent, ICalendarEventStateSaver, IAppointmentViewModelStateService>>(provider => (calendarEvent, saver) =>
                provider.GetService<AppointmentViewModelStateService>(DependencyOverride.With(calendarEvent), DependencyOverride.With(saver)));
            // The small recurrence, reminders and people windows, the recurrence window's view model that the scheduling assistant asks for, and the calendar's grid columns that the locator reads by name.
            services.AddSingleton<IAppointmentMiniWindowsFactoryService, AppointmentMiniWindowsFactoryService>();
            services.AddTransient<Func<bool, AppointmentRecurrenceViewModel, AppointmentTimeViewModel, RecurrenceWindowViewModel>>(provider => (canEdit, recurrenceViewModel, timeViewModel) =>
                provider.GetService<RecurrenceWindowViewModel>(ConstructorParameterOverride.With(nameof(canEdit), canEdit),
                    ConstructorParameterOverride.With(nameof(recurrenceViewModel), recurrenceViewModel), ConstructorParameterOverride.With(nameof(timeViewModel), timeViewModel)));
            services.AddSingleton<OfficeSuite.Organizer.Wpf.Core.IGridViewSettings, CalendarGridViewSettings>(nameof(CalendarGridViewSettings));
            services.AddTransient<Func<System.Collections.Generic.IEnumerable<AppointmentInviteeViewModel>, string, bool, AppointmentPeopleViewModel>>(provider => (invitees, organizer, canEdit) =>
                provider.GetService<AppointmentPeopleViewModel>(ConstructorParameterOverride.With(nameof(invitees), invitees),
                    ConstructorParameterOverride.With(nameof(organizer), organizer), ConstructorParameterOverride.With(nameof(canEdit), canEdit)));
            return services;
        }
    }
}
