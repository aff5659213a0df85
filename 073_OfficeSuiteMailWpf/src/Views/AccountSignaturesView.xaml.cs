/*
 * Connects the signature list and the signature editor child views so that focus and pending
 * renames stay consistent between them. When the editor content loads, focus moves to the list.
 * When keyboard focus enters the list, the editor's browser-focus flag is cleared. When the
 * browser gains focus, any open row edit in the list is committed. Window work waits for Loaded,
 * because the host window can only be found once the control is attached. At that point the code
 * hooks the window's Closing event to save changes and binds the window's save and insert-picture
 * commands to the view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Commands;

namespace OfficeSuite.Mail.Wpf.Views;

public partial class AccountSignaturesView : UserControl
{
    public AccountSignaturesView()
    {
        InitializeComponent();

        // The child views are named elements, so they can only be subscribed to after
        // InitializeComponent has created them.
        signatureEditorView.BrowserFocused += SignatureEditorView_BrowserFocused;
        signatureEditorView.SignatureEditorContentLoaded += SignatureEditorView_SignatureEditorContentLoaded;
        selectSignatureView.IsKeyboardFocusWithinChanged += SelectSignaturesView_IsKeyboardFocusWithinChanged;
        Loaded += AccountSignaturesView_Loaded;
    }

    private void AccountSignaturesView_Loaded(object sender, RoutedEventArgs e)
    {
        // Only an AccountSignatureWindow host gets the save-on-close hook; any other host, or no
        // window at all, skips it.
        if (Window.GetWindow(this) is AccountSignatureWindow accountSignatureWindow)
        {
            accountSignatureWindow.Closing += Window_WindowClosing;
        }

        RegisterCommands();
    }

    /// <summary>
    /// The CancelEventArgs is never touched, so this handler cannot stop the window from closing.
    /// It only asks the view model to save first.
    /// </summary>
    private void Window_WindowClosing(object sender, CancelEventArgs e)
    {
        AccountSignaturesViewModel viewModel = DataContext as AccountSignaturesViewModel;
        viewModel?.SaveContentChanges(requireConfirmation: true);
    }

    private void RegisterCommands()
    {
        if (Window.GetWindow(this) is AccountSignatureWindow)
        {
            IAccountSignatureWindowCommands windowCommands = WindowCommandsProvider.GetAccountSignatureWindowCommands(this);

            if (windowCommands != null)
            {
                // DataContext must already be an AccountSignaturesViewModel here, because its
                // commands are read without a null check. The lambdas also capture this one
                // instance.
                AccountSignaturesViewModel viewModel = DataContext as AccountSignaturesViewModel;

                CompositeCommandBindings.Bind(this,
                    windowCommands.SaveSignature, () => viewModel.SaveSignatureCommand, viewModel.SaveSignatureCommand);
                CompositeCommandBindings.Bind(this,
                    windowCommands.InsertPicture, () => viewModel.SignatureEditorViewModel.InsertPictureCommand, viewModel.SignatureEditorViewModel.InsertPictureCommand);
            }
        }
    }

    private void SignatureEditorView_SignatureEditorContentLoaded(object sender, EventArgs e)
    {
        selectSignatureView.SetInitialFocus();
    }

    private void SelectSignaturesView_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The event fires both when focus is gained and when it is lost. Only a gain clears
        // IsBrowserFocused, which makes SignatureEditorView re-evaluate its emoji and
        // online-picture commands.
        if (selectSignatureView.IsKeyboardFocusWithin)
        {
            signatureEditorView.IsBrowserFocused = false;
        }
    }

    private void SignatureEditorView_BrowserFocused(object sender, RoutedEventArgs e)
    {
        // Committing here runs the list's name validation, so a rename typed before clicking into
        // the editor is either applied or rejected with a dialog.
        selectSignatureView.CommitEdit();
    }
}
