/*
 * Hosts appointment content in a popup and lets the user join the appointment's online meeting. A
 * static constructor creates the JoinOnlineMeeting routed command and binds it at class level, so
 * every instance handles it without per-instance bindings. Executing the command reads the
 * EventPopupViewModel from DataContext and passes its join URL to the online meeting service. The
 * calendar popup service reads ShowEventPopup and skips the hover popup for elements inside a
 * control where it is false.
 */
namespace OfficeSuite.Calendar.Wpf.Popups.Controls;

using OfficeSuite.Organizer.Core.Services;
using CommonServiceLocator;
using QuareFen.Wpf.Controls.Popups;
using OfficeSuite.Calendar.Wpf.Popups.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public class AppointmentPopupControl : Control
{
    private readonly IOnlineMeetingService onlineMeetingService;

    public static readonly DependencyProperty ShowEventPopupProperty =
        DependencyProperty.Register("ShowEventPopup", typeof(bool), typeof(AppointmentPopupControl), new PropertyMetadata(false));

    public static readonly DependencyProperty AppointmentItemTemplateProperty = DependencyProperty.Register("AppointmentItemTemplate", typeof(DataTemplate), typeof(AppointmentPopupControl), new PropertyMetadata(null));

    static AppointmentPopupControl()
    {
        JoinOnlineMeeting = new RoutedUICommand("Join Online Meeting", "JoinOnlineMeeting", typeof(AppointmentPopupControl));
        RegisterCommand(JoinOnlineMeeting, JoinOnlineMeetingExecute, JoinOnlineMeetingCanExecute);
    }

    /// <summary>
    /// Resolves the meeting service from the service locator. Only this constructor clears
    /// FocusVisualStyle, so no focus rectangle is drawn.
    /// </summary>
    public AppointmentPopupControl() : this(ServiceLocator.Current.GetInstance<IOnlineMeetingService>())
    {
        this.FocusVisualStyle = null;
    }

    public AppointmentPopupControl(IOnlineMeetingService onlineMeetingService)
    {
        this.onlineMeetingService = onlineMeetingService;
    }

    public static RoutedUICommand JoinOnlineMeeting { get; }

    private static void JoinOnlineMeetingCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = sender is AppointmentPopupControl;
    }

    private static void JoinOnlineMeetingExecute(object sender, ExecutedRoutedEventArgs e)
    {
        if (sender is not AppointmentPopupControl instance)
            return;

        // Does nothing unless DataContext is an EventPopupViewModel with a non-empty join URL.
        if (instance.DataContext is EventPopupViewModel eventPopupViewModel && !string.IsNullOrEmpty(eventPopupViewModel.OccurrenceViewModel.OnlineMeetingJoinUrl))
        {
            instance.onlineMeetingService.JoinMeeting(eventPopupViewModel.OccurrenceViewModel.OnlineMeetingJoinUrl);
        }
    }

    private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
    {
        CommandManager.RegisterClassCommandBinding(typeof(AppointmentPopupControl), new CommandBinding(command, executed, canExecute));
    }

    public bool ShowEventPopup
    {
        get => (bool)GetValue(ShowEventPopupProperty);
        set => SetValue(ShowEventPopupProperty, value);
    }

    private void ClosePopup()
    {
        // Closes the nearest OfficeSuitePopup ancestor; when none is found the call is skipped.
        var officeSuiteCalloutPopup = this.FindParent<OfficeSuitePopup>(false);
        officeSuiteCalloutPopup?.Close(true, true);
    }

    public DataTemplate AppointmentItemTemplate
    {
        get => (DataTemplate)GetValue(AppointmentItemTemplateProperty);
        set => SetValue(AppointmentItemTemplateProperty, value);
    }
}
