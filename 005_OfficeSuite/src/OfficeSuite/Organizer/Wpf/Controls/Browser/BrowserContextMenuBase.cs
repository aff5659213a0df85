/*
 * Shows a two-part context menu for an embedded browser view, anchored to the Owner element at the
 * click position. Show requires Owner and BrowserLayoutType to be set and throws before doing
 * anything else if either is missing. It then builds a BrowserContextMenuViewModel as DataContext,
 * raises Opening, attaches the optional Toolbar as the additional part, registers itself with
 * ContextPopupService and pops up. While the popup is open, a PreProcessInput hook hides it on a
 * mouse button outside both the menu and the toolbar. The popup-closed handler removes both hooks.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MiraLor;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Events;

namespace OfficeSuite.Organizer.Wpf.Controls.Browser;

public class BrowserContextMenuBase : TwoPartContextMenu, IBrowserContextMenu
{
    public event Action? Opening;

    public FrameworkElement? Toolbar { get; set; }
    public FrameworkElement? Owner { get; set; }
    public BrowserLayoutType? BrowserLayoutType { get; set; }

    public virtual void Show(ContextMenuParams contextMenuParams)
    {
        if (Owner == null)
            throw new ArgumentNullException("Property Owner is not set. This property is mandatory.");

        if (!BrowserLayoutType.HasValue)
            throw new ArgumentNullException("Property BrowserLayoutType is not set. This property is mandatory.");

        DataContext = new BrowserContextMenuViewModel(BrowserLayoutType.Value, contextMenuParams, Owner);
        Opening?.Invoke();

        ContextPopupService.SetIsEnabled(Owner, false);

        if (Toolbar != null)
        {
            // The toolbar binds to the Owner element itself, not to the menu's view model, and
            // takes over the menu's own IsEnabled state.
            Toolbar.DataContext = Owner;
            Toolbar.IsEnabled = IsEnabled;
            AdditionalPart = Toolbar;
        }

        ContextPopupService.SetContextMenu(Owner, this);

        // Removing the handler before adding it means a second Show while the menu is already open
        // still leaves only one subscription, so Hide is not called twice per click.
        InputManager.Current.PreProcessInput -= InputManagerOnPreProcessInput;
        InputManager.Current.PreProcessInput += InputManagerOnPreProcessInput;

        ContextPopupService.ContextPopupClosed -= ContextPopupServiceOnContextPopupClosed;
        ContextPopupService.ContextPopupClosed += ContextPopupServiceOnContextPopupClosed;

        Window.GetWindow(Owner)?.Focus();

        ContextPopupService.ShowPopup(Owner,
            new ContextPopupEventArgs(contextMenuParams.X, contextMenuParams.Y));
    }

    public void Hide()
    {
        ContextPopupService.HidePopup();
    }

    private void ContextPopupServiceOnContextPopupClosed(object? sender, EventArgs e)
    {
        InputManager.Current.PreProcessInput -= InputManagerOnPreProcessInput;
        ContextPopupService.ContextPopupClosed -= ContextPopupServiceOnContextPopupClosed;
    }

    private void InputManagerOnPreProcessInput(object? sender, PreProcessInputEventArgs e)
    {
        // Any mouse button event, press or release, counts, as long as it is over neither the menu
        // nor the toolbar.
        if (e.StagingItem.Input is MouseButtonEventArgs && !IsMouseOver)
        {
            if (Toolbar == null || !Toolbar.IsMouseOver)
            {
                Hide();
                // The handler detaches itself at once; the closed handler removes it again, which
                // is harmless for a handler that is no longer subscribed.
                InputManager.Current.PreProcessInput -= InputManagerOnPreProcessInput;
            }
        }
    }
}
