/*
 * Backs the mail compose window by exposing the compose-email and zoom view models, plus three
 * notification objects that carry the currently selected sending account. The constructor binds to
 * the compose model's SelectedAccount and, on every change, raises property-changed for the three
 * notification properties. Views bound to them then read fresh instances that hold the new
 * account.
 */
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels.FileMenu;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using Prism.Mvvm;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class ComposeWindowViewModel : BindableBase
    {
        /// <summary>
        /// Stores the selected-account binding built in the constructor; the class does not read it
        /// anywhere else.
        /// </summary>
        private readonly IReadOnlyList<Framework.Wpf.Bindings.IBinding> bindings;

        public ComposeWindowViewModel(ComposeEmailViewModel composeEmailViewModel, MailCompositionContext context, MailMessageZoomViewModel zoomViewModel)
        {
            this.ComposeEmailViewModel = composeEmailViewModel;
            ZoomViewModel = zoomViewModel;

            // The command ignores the new account value and only announces the three properties,
            // because their getters read the current selection themselves.
            var selectedAccountChanted = ComposeEmailViewModel?.BindProperty(x => x.SelectedAccount)
                .ToCommand((AccountViewModel _) =>
                {
                    RaisePropertyChanged(nameof(CreateEventNotification));
                    RaisePropertyChanged(nameof(CreateMeetingNotification));
                    RaisePropertyChanged(nameof(CreateContactNotification));
                });

            bindings = new List<Framework.Wpf.Bindings.IBinding>()
            {
                selectedAccountChanted,
            };
        }

        public ComposeEmailViewModel ComposeEmailViewModel { get; }

        public ZoomViewModelBase ZoomViewModel { get; }

        /// <summary>
        /// Each read builds a new instance; Account is null when there is no compose view model or
        /// no selected account.
        /// </summary>
        public CreateEventNotification CreateEventNotification => new CreateEventNotification()
        {
            Account = this.ComposeEmailViewModel?.SelectedAccount?.Account
        };

        public CreateContactNotification CreateContactNotification => new CreateContactNotification()
        {
            Account = this.ComposeEmailViewModel?.SelectedAccount?.Account
        };

        /// <summary>
        /// Same as CreateEventNotification, except that HasAttendees is set so the notification
        /// describes a meeting.
        /// </summary>
        public CreateEventNotification CreateMeetingNotification => new CreateEventNotification()
        {
            Account = this.ComposeEmailViewModel?.SelectedAccount?.Account,
            HasAttendees = true
        };
    }
}
