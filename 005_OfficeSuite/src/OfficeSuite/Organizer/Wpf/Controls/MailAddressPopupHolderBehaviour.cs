/*
 * Attaches a hover popup with mail-address details to a FrameworkElement. MouseEnter starts an
 * async step that waits PopupDelay milliseconds and continues only if the pointer is still over
 * the element. It then closes the popup last opened by any instance, asks the popup service for a
 * view model built from Recipient and the effective Account, and creates a MailPopup that opens
 * itself. The popup's timer, a loss of keyboard focus, opening the context menu, or detaching
 * closes it. The instance field tracks this element's popup, and the static field is shared by
 * every instance.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

using CommonServiceLocator;

using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

using System;

using QuareFen;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class MailAddressPopupHolderBehaviour : Behavior<FrameworkElement>
{
    /// <summary>
    /// Builds the popup view model. The parameterless constructor resolves it from
    /// ServiceLocator.Current so the behaviour can be created from XAML.
    /// </summary>
    private readonly IMailAddressPopupService mailAddressPopupService;
    private MailPopup openedPopup;
    /// <summary>
    /// Shared by every instance: the popup most recently opened by any behaviour, so hovering a new
    /// element closes the previous element's popup.
    /// </summary>
    private static MailPopup staticOpenedPopup;
    /// <summary>
    /// Milliseconds passed to Task.Delay before the hover is re-checked.
    /// </summary>
    public int PopupDelay { get; set; } = 200;

    public MailAddressPopupHolderBehaviour(IMailAddressPopupService mailAddressPopupService)
    {
        this.mailAddressPopupService = mailAddressPopupService;
    }

    public MailAddressPopupHolderBehaviour() : this(ServiceLocator.Current.GetInstance<IMailAddressPopupService>())
    {
    }

    public static readonly DependencyProperty RecipientProperty =
        DependencyProperty.Register(
            "Recipient", typeof(IEmailAddress),
            typeof(MailAddressPopupHolderBehaviour));

    /// <summary>
    /// Mail address info to be fetched for the popup.
    /// </summary>
    public IEmailAddress Recipient
    {
        get => (IEmailAddress)GetValue(RecipientProperty);
        set => SetValue(RecipientProperty, value);
    }

    /// <summary>
    /// Registered as an inherited attached property, so an Account set on an ancestor flows down to
    /// the associated element.
    /// </summary>
    public static readonly DependencyProperty AccountProperty =
        DependencyProperty.RegisterAttached(
            "Account", typeof(Account),
            typeof(MailAddressPopupHolderBehaviour),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// Indicates user's account
    /// </summary>
    public static Account GetAccount(DependencyObject element)
    {
        return (Account)element.GetValue(AccountProperty);
    }

    /// <summary>
    /// Indicates user's account
    /// </summary>
    public static void SetAccount(DependencyObject element, Account account)
    {
        element.SetValue(AccountProperty, account);
    }

    public static readonly DependencyProperty PopupChildTemplateProperty =
        DependencyProperty.Register(
            "PopupChildTemplate",
            typeof(ControlTemplate),
            typeof(MailAddressPopupHolderBehaviour));

    public ControlTemplate PopupChildTemplate
    {
        get => (ControlTemplate)GetValue(PopupChildTemplateProperty);
        set => SetValue(PopupChildTemplateProperty, value);
    }

    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.Register(
            "IsEnabled",
            typeof(bool),
            typeof(MailAddressPopupHolderBehaviour),
            new FrameworkPropertyMetadata(true));

    public bool IsEnabled
    {
        get => (bool)GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    /// <summary>
    /// In order to maintain the same feature between user interrations in the same panel,
    /// a new account is enquired each time in case it is set as <see cref="AccountProperty"/> . 
    /// </summary>
    private Account Account => GetAccount(this) ?? GetAccount(AssociatedObject);

    /// <summary>
    /// Read at each open: the behaviour's own Account wins, otherwise the value inherited by the
    /// associated element is used. Recipient's Address and Name are passed unchanged.
    /// </summary>
    private Task<IMailAddressPopupViewModel> GetMailAddressPopupViewModel()
    {
        return mailAddressPopupService.GetMailAddressPopupViewModel(Recipient.Address, Recipient.Name, Account);
    }

    /// <summary>
    /// Subscribes the two handlers that OnDetaching removes.
    /// </summary>
    protected override void OnAttached()
    {
        AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
        AssociatedObject.ContextMenuOpening += AssociatedObjectOnContextMenuOpening;
    }

    private void AssociatedObjectOnContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        if (IsEnabled)
        {
            // Closes only this instance's popup, so the context menu is not covered by it.
            if (openedPopup is not null)
            {
                ClosePopup(openedPopup);
            }
        }
    }

    private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
    {
        if (IsEnabled)
        {
            AssociatedObjectOnMouseEnterAsync().Forget(ErrorHandler.DoNothing);
        }
    }

    private async Task AssociatedObjectOnMouseEnterAsync()
    {
        // Awaited from a UI event, so the code continues on the dispatcher. If the pointer crosses
        // the element in 150 ms, IsMouseOver is false at 200 ms and nothing opens.
        await Task.Delay(PopupDelay);
        if (AssociatedObject.IsMouseOver)
        {
            // Repeated MouseEnter events while this element's popup is showing do not stack
            // popups.
            if (openedPopup?.IsOpen != true)
            {
                // Closes a popup opened by any instance, which may belong to another element.
                if (staticOpenedPopup?.IsOpen == true)
                {
                    ClosePopup(staticOpenedPopup);
                }

                await OpenPopupAsync();
            }
        }
    }

    private async Task OpenPopupAsync()
    {
        var range = AssociatedObject;
        var viewModel = await GetMailAddressPopupViewModel();
        if (openedPopup?.IsOpen == true)
        {
            // Another hover already opened a popup for this element while the view model loaded.
            return;
        }

        // The MailPopup constructor sets IsOpen itself, so the popup is visible here. It is stored
        // both as this element's popup and as the shared one.
        openedPopup = staticOpenedPopup = new MailPopup(range, viewModel, PopupChildTemplate);
        openedPopup.LostKeyboardFocus += PopupOnLostKeyboardFocus;
        openedPopup.Closed += PopupOnClosed;
        openedPopup.Timer.Tick += TimerOnTick;
        // The timer ticks every 800 ms, the interval set by MailPopup.
        openedPopup.Timer.Start();
    }

    private void PopupOnClosed(object sender, EventArgs e)
    {
        // Only the focus and closed handlers are removed here. The timer tick handler is removed
        // in ClosePopup.
        openedPopup.Closed -= PopupOnClosed;
        openedPopup.LostKeyboardFocus -= PopupOnLostKeyboardFocus;
    }

    private void PopupOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        ClosePopup(openedPopup);
    }

    private void TimerOnTick(object sender, EventArgs e)
    {
        // Closes once the pointer is over neither the popup nor the element. For example, if the
        // pointer moves away, the next tick, at most 800 ms later, closes it.
        if (openedPopup is not null &&
            !openedPopup.IsMouseOver && !AssociatedObject.IsMouseOver)
        {
            ClosePopup(openedPopup);
        }
    }

    protected override void OnDetaching()
    {
        // Closing before unhooking prevents a popup from outliving the behaviour.
        if (openedPopup is not null)
        {
            ClosePopup(openedPopup);
        }

        AssociatedObject.MouseEnter -= AssociatedObjectOnMouseEnter;
        AssociatedObject.ContextMenuOpening -= AssociatedObjectOnContextMenuOpening;
    }

    /// <summary>
    /// Stopping the timer and removing the tick handler keeps a closed popup from polling again.
    /// </summary>
    private void ClosePopup(MailPopup popup)
    {
        popup.IsOpen = false;
        popup.Timer.Stop();
        popup.Timer.Tick -= TimerOnTick;
    }
}
