/*
 * Code-behind for the header of an open mail: it exposes dependency properties for the XAML,
 * follows the layout setting, and reacts to the translation and schedule parts of a
 * MailDetailsViewModel. Only the parameterless constructor, which takes ILayoutSettings from the
 * service locator, subscribes to DataContextChanged. On each change the view unhooks from the old
 * view model, hooks the new one, and moves its translation handler along. A newly set
 * ScheduleViewModel expands the schedule panel and clears ManualMode, while a click on the panel
 * sets ManualMode and toggles IsExpanded. Selecting a recipient in the To, Cc or Bcc list clears
 * the selection in the other two.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;
using CommonServiceLocator;
using OfficeSuite.Mail.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MailHeaderView.xaml
    /// </summary>
    public partial class MailHeaderView : UserControl
    {
        private readonly ILayoutSettings layoutSettings;
        /// <summary>
        /// Keeps a reference to the layout-setting binding created in the constructor.
        /// </summary>
        private readonly List<IBinding> bindings = new List<IBinding>();

        public static readonly DependencyProperty HtmlEditorCommandTargetPropert =
            DependencyProperty.Register("HtmlEditorCommandTarget", typeof(IInputElement), typeof(MailHeaderView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ButtonsVisibleProperty =
            DependencyProperty.Register("ButtonsVisible", typeof (bool), typeof (MailHeaderView), new PropertyMetadata(false));

        public static readonly DependencyProperty ScheduleViewMaxHeightProperty =
            DependencyProperty.Register("ScheduleViewMaxHeight", typeof (double), typeof (MailHeaderView),
                new PropertyMetadata(0.0));

        /// <summary>
        /// With Inherits, child elements in the element tree read this view's IsExpanded value
        /// without binding to it themselves.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof (bool), typeof(MailHeaderView),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public MailHeaderView(ILayoutSettings layoutSettings)
        {
            InitializeComponent();
            this.layoutSettings = layoutSettings;
            // The binding handles later MailLayoutType changes, and the direct call below applies
            // the current value during construction.
            bindings.Add(layoutSettings.BindProperty(l => l.MailLayoutType)
                .ToCommand(OnMailLayoutChanged));

            OnMailLayoutChanged(layoutSettings.MailLayoutType);
        }

        public MailHeaderView()
            : this(ServiceLocator.Current.GetInstance<ILayoutSettings>())
        {
            DataContextChanged += MailHeaderView_DataContextChanged;
        }

        private void MailHeaderView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the replaced view model first stops it from still driving this view.
            if (e.OldValue is MailDetailsViewModel oldVm)
            {
                oldVm.PropertyChanged -= ViewModel_PropertyChanged;
            }
            if (DataContext is MailDetailsViewModel vm)
            {
                vm.PropertyChanged += ViewModel_PropertyChanged;
            }

            // Runs even when the new DataContext is not a MailDetailsViewModel; it then passes
            // null, which only detaches from the previous translation view model.
            FollowTranslation(DataContext as MailDetailsViewModel);
        }

        private TranslationViewModel translation;

        /// <summary>
        /// The translation options' settings button opens the application settings window over this view's window.
        /// </summary>
        private void FollowTranslation(MailDetailsViewModel vm)
        {
            // The handler moves from the previous translation view model to the current one, so at
            // most one is listened to at a time.
            if (translation != null)
                translation.OpenApplicationSettingsInteraction.Raised -= OnOpenApplicationSettingsRequested;
            translation = vm?.TranslationViewModel;
            if (translation != null)
                translation.OpenApplicationSettingsInteraction.Raised += OnOpenApplicationSettingsRequested;
        }

        private void OnOpenApplicationSettingsRequested(object sender, QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object> e)
        {
            // The context is cast directly to OpenApplicationSettingsNotification, and its
            // Category is passed with the window hosting this view.
            ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Wpf.Windows.Services.IApplicationSettingsWindowService>()
                .ShowWindow(((OpenApplicationSettingsNotification)e.Context).Category, Window.GetWindow(this));
            // Completes the interaction request without a result.
            e.Callback(null);
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A replaced translation view model needs the settings handler moved to it.
            if (e.PropertyName == nameof(MailDetailsViewModel.TranslationViewModel))
            {
                FollowTranslation(sender as MailDetailsViewModel);
            }

            if (e.PropertyName == nameof(MailDetailsViewModel.ScheduleViewModel))
            {
                // A new schedule always opens the panel and ends the user's manual toggle state.
                IsExpanded = true;
                ManualMode = false;
            }
        }

        /// <summary>
        /// An invitation's View in calendar: its event's notification goes through the global ViewEventInCalendar command,
        /// which the application answers by showing the event in the calendar.
        /// </summary>
        private void ViewInCalendar_Click(object sender, RoutedEventArgs e)
        {
            // A sender without an invitation view model, or an invitation without a notification,
            // leaves notification null, so nothing runs.
            var notification = ((sender as FrameworkElement)?.DataContext as ViewModels.Invitations.InvitationViewModelBase)?.ViewEventInCalendarNotification;
            var viewEventInCalendar = ServiceLocator.Current.GetInstance<IGlobalCommands>().ViewEventInCalendar;
            if (notification != null && viewEventInCalendar.CanExecute(notification))
            {
                viewEventInCalendar.Execute(notification);
            }
        }

        public IInputElement HtmlEditorCommandTarget
        {
            get { return (IInputElement)GetValue(HtmlEditorCommandTargetPropert); }
            set { SetValue(HtmlEditorCommandTargetPropert, value); }
        }

        private void OnMailLayoutChanged(MailLayoutType mailLayoutType)
        {
            ScheduleViewMaxHeight = mailLayoutType == MailLayoutType.Horizontal ? 144 : 144;
        }

        public bool ButtonsVisible
        {
            get { return (bool)GetValue(ButtonsVisibleProperty); }
            set { SetValue(ButtonsVisibleProperty, value); }
        }

        public double ScheduleViewMaxHeight
        {
            get { return (double)GetValue(ScheduleViewMaxHeightProperty); }
            set { SetValue(ScheduleViewMaxHeightProperty, value); }
        }

        private void RecipientSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes items does nothing, so clearing the other lists is
            // triggered only by a new selection.
            if (e.AddedItems.Count > 0)
            {
                if (sender == ToAddressView)
                {
                    CcAddressView.ClearSelection();
                    BccAddressView.ClearSelection();
                }
                else if (sender == CcAddressView)
                {
                    ToAddressView.ClearSelection();
                    BccAddressView.ClearSelection();
                }
                else if (sender == BccAddressView)
                {
                    ToAddressView.ClearSelection();
                    CcAddressView.ClearSelection();
                }
            }
        }

        /// <summary>
        /// Set to true only by the panel click and reset to false when a new ScheduleViewModel
        /// arrives.
        /// </summary>
        public bool ManualMode { get; private set; }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        private void ScheduleViewDockPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Example: right after a new schedule, IsExpanded is true and ManualMode is false; one
            // click collapses the panel and makes ManualMode true.
            ManualMode = true;
            IsExpanded = !IsExpanded;
        }
    }
}
