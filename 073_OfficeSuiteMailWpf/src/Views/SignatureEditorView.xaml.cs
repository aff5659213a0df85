/*
 * Wraps the signatureEditor control. It forwards the control's initialized and content-loaded
 * events, tracks whether its browser has focus, and offers emoji and online-picture insertion
 * commands. When the browser takes focus, a bubbling BrowserFocused routed event is raised and
 * IsBrowserFocused is set. The property's change callback re-evaluates both commands, so they are
 * only enabled while the browser is focused, and the picture command also requires the application
 * to be online. Code-view toggles from the editor are moved to the dispatcher and disable the
 * toolbar groups while code view is on. When hosted in an AccountSignatureWindow, Loaded binds the
 * window's Print and InsertEmoji commands.
 */
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using MiraLor.FileSystemIO;
using OfficeSuite.Controls.Wpf.FontControls;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Cef.Commands;
using OfficeSuite.Mail.SignatureEditor;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Emojis;
using OnlineImageSearch;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ILogger = OfficeSuite.Framework.ILogger;
using PropertyChangedEventArgs = OfficeSuite.Mail.Cef.PropertyChangedEventArgs<bool>;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace OfficeSuite.Mail.Wpf.Views;

public partial class SignatureEditorView
{
    /// <summary>
    /// Bubble routing lets ancestors such as AccountSignaturesView handle the event through the
    /// BrowserFocused wrapper.
    /// </summary>
    public static readonly RoutedEvent BrowserFocusedEvent = EventManager.RegisterRoutedEvent(nameof(BrowserFocusedEvent), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SignatureEditorView));
    public static readonly DependencyProperty IsBrowserFocusedProperty = DependencyProperty.Register(nameof(IsBrowserFocused), typeof(bool), typeof(SignatureEditorView), new PropertyMetadata(defaultValue: false, OnBrowserFocusedChanged));
    private readonly ILogger logger;
    private readonly IApplication application;
    private readonly IEmojiWindowService emojiWindowService;
    private readonly IFileSystem fileSystem;
    /// <summary>
    /// Starts false, matching the toolbar groups being enabled at first.
    /// </summary>
    private bool isInCodeView;

    public event EventHandler<EventArgs> SignatureEditorInitialized;
    public event EventHandler<EventArgs> SignatureEditorContentLoaded;

    public event RoutedEventHandler BrowserFocused
    {
        add { AddHandler(BrowserFocusedEvent, value); }
        remove { RemoveHandler(BrowserFocusedEvent, value); }
    }

    #region CommandsCycleFix

#pragma warning disable S907

    /// <summary>
    /// XAML can only create the control through a parameterless constructor, so this one resolves
    /// the four dependencies from the service locator and passes them on.
    /// </summary>
    public SignatureEditorView()
        : this(
            ServiceLocator.Current.GetInstance<ILogger>(),
            ServiceLocator.Current.GetInstance<IApplication>(),
            ServiceLocator.Current.GetInstance<IEmojiWindowService>(),
            ServiceLocator.Current.GetInstance<IFileSystem>())
    {
    }

#pragma warning restore S907

    /// <summary>
    /// Despite the name, these elements are switched by code-view state, not by focus.
    /// </summary>
    private List<UIElement> disabledElementsWhenEditorIsUnfocused = [];

    public SignatureEditorView(
        ILogger logger,
        IApplication application,
        IEmojiWindowService emojiWindowService,
        IFileSystem fileSystem)
    {
        InitializeComponent();

        this.logger = logger;
        this.application = application;
        this.emojiWindowService = emojiWindowService;
        this.fileSystem = fileSystem;

        InsertOnlinePictureCommand = new DelegateCommand(() => InsertOnlinePicture().Forget(logger), InsertOnlinePictureCanExecute) { IsActive = true };
        // This CanExecute reads IsBrowserFocused but is only re-queried when
        // RaiseCanExecuteChanged is called, which OnBrowserFocusedChanged does.
        InsertEmojiCommand = new DelegateCommand(InsertEmoji, () => IsBrowserFocused) { IsActive = true };

        Loaded += SignatureEditorView_Loaded;
        signatureEditor.FocusAcquired += SignatureEditor_FocusAcquired;
        signatureEditor.EditorInitialized += SignatureEditor_Initialized;
        signatureEditor.ContentLoaded += SignatureEditor_ContentLoaded;

        disabledElementsWhenEditorIsUnfocused.Add(group2);
        disabledElementsWhenEditorIsUnfocused.Add(group3);

        signatureEditor.BrowserContextMenu.Opening += BrowserContextMenu_Opening;
        // The handler is registered through WeakEventManager. Each online-state change re-queries
        // the picture command, whose CanExecute reads application.IsOnline.
        WeakEventManager<IApplication, EventArgs>.AddHandler(application, nameof(IApplication.IsOnlineChanged), (o, a) =>
        {
            InsertOnlinePictureCommand.RaiseCanExecuteChanged();
        });
    }

    private void BrowserContextMenu_Opening()
    {
        // The link commands' availability is refreshed each time the menu opens. The task is not
        // awaited.
        signatureEditor.RaiseCanExecuteLinkCommandsAsync().Forget(logger);
    }

    private void SignatureEditor_ContentLoaded(object sender, EventArgs e)
    {
        // Listeners are told about the load first, and then the code-view toggle handler is
        // attached again.
        SignatureEditorContentLoaded?.Invoke(this, e);

        // Remove Handler Every Time And Reassign Because It Gets Copied When SignatureEditor Reloads.
        signatureEditor.ToggleCodeViewCommand.ToggleStateChanged -= ToggleCodeViewCommand_ToggleStateChanged;
        // Removing the handler before adding it keeps exactly one subscription, no matter how many
        // times ContentLoaded fires.
        signatureEditor.ToggleCodeViewCommand.ToggleStateChanged += ToggleCodeViewCommand_ToggleStateChanged;
    }

    private void ToggleCodeViewCommand_ToggleStateChanged(object sender, PropertyChangedEventArgs e)
    {
        // The update is queued on the view's dispatcher, so IsInCodeView and the IsEnabled changes
        // it causes run on the UI thread.
        Dispatcher.InvokeAsync(() =>
        {
            IsInCodeView = e.NewValue;
        });
    }

    public void LoadSignature(ulong signatureId)
    {
        signatureEditor.SetSignature(signatureId);
    }

    private void SignatureEditor_Initialized(object sender, EventArgs e)
    {
        SignatureEditorInitialized?.Invoke(this, e);
    }

    private void SignatureEditor_FocusAcquired(object sender, EventArgs e)
    {
        // The routed event goes out before the property changes, so the list commits its pending
        // rename before the commands are re-evaluated.
        RaiseEvent(new RoutedEventArgs(BrowserFocusedEvent));
        // In the shown code, only this line sets the flag to true. AccountSignaturesView clears it
        // when the list gains focus.
        IsBrowserFocused = true;
    }

    public bool IsBrowserFocused
    {
        get => (bool)GetValue(IsBrowserFocusedProperty);
        set => SetValue(IsBrowserFocusedProperty, value);
    }

    private bool IsInCodeView
    {
        get => isInCodeView;
        set
        {
            // Only a real change refreshes the toolbar, so two true toggles in a row disable the
            // groups once.
            if (isInCodeView != value)
            {
                isInCodeView = value;
                RefreshToolbarButtons();
            }
        }
    }

    private void RefreshToolbarButtons()
    {
        if (IsInCodeView)
        {
            DisableMailEditorControls();
        }
        else
        {
            EnableMailEditorControls();
        }
    }

    private void SignatureEditorView_Loaded(object sender, RoutedEventArgs e)
    {
        RegisterCommands();
    }

    private void RegisterCommands()
    {
        if (Window.GetWindow(this) is AccountSignatureWindow)
        {
            IAccountSignatureWindowCommands windowCommands = WindowCommandsProvider.GetAccountSignatureWindowCommands(this);

            if (windowCommands != null)
            {
                CompositeCommandBindings.Clear(this);
                CompositeCommandBindings.Bind(this,
                    windowCommands.Print, () => signatureEditor.PrintCommand, signatureEditor.PrintCommand);
                CompositeCommandBindings.Bind(this,
                    windowCommands.InsertEmoji, () => InsertEmojiCommand, InsertEmojiCommand);
            }
        }
    }

    private void DisableMailEditorControls()
    {
        foreach (var element in disabledElementsWhenEditorIsUnfocused)
        {
            element.IsEnabled = false;
        }
    }

    private void EnableMailEditorControls()
    {
        foreach (var element in disabledElementsWhenEditorIsUnfocused)
        {
            element.IsEnabled = true;
        }
    }

    #endregion

    #region BrowserFocusedEvent

    /// <summary>
    /// This callback runs on every change of IsBrowserFocused, in either direction.
    /// </summary>
    private static void OnBrowserFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SignatureEditorView signatureEditorView)
        {
            signatureEditorView.InsertOnlinePictureCommand.RaiseCanExecuteChanged();
            signatureEditorView.InsertEmojiCommand.RaiseCanExecuteChanged();
        }
    }

    #endregion

    #region InsertEmoji

    public DelegateCommand InsertEmojiCommand { get; }

    private void InsertEmoji()
    {
        try
        {
            // If DataContext is not a SignatureEditorViewModel, null is passed as the emoji view
            // model. Any exception is logged rather than rethrown.
            emojiWindowService.ShowInsertEmojiWindow(Window.GetWindow(this),
                (DataContext as SignatureEditorViewModel)?.InsertEmojiViewModel, true);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    #endregion

    #region InsertOnlineImageCommand

    public DelegateCommand InsertOnlinePictureCommand { get; }

    private async Task InsertOnlinePicture()
    {
        using DisposableList<ImageResult> imagesSelected = OnlineGallery.ShowGallery(
            ["image/jpg", "image/jpeg", "image/png", "image/bmp"],
            fileSystem,
            false,
            Window.GetWindow(this));

        // The using declaration disposes the list when the method ends, after all the awaited
        // insertions have finished.
        if (imagesSelected != null)
        {
            foreach (ImageResult image in imagesSelected)
            {
                try
                {
                    // Images are inserted one at a time, in order. A failure, including a
                    // DataContext of the wrong type, is logged and the remaining images are still
                    // tried.
                    await ((SignatureEditorViewModel)DataContext).InsertPictureExecutedAsync(image.Path);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception);
                }
            }
        }
    }

    private bool InsertOnlinePictureCanExecute()
    {
        // Example: with the browser focused but the application offline, this returns false and
        // the command stays disabled.
        return IsBrowserFocused && application.IsOnline;
    }

    #endregion
}
