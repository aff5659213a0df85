using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using QuareFen;
using QuareFen.Threading;
using MiraLor;
using MiraLor.FileSystemIO;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Controls.EmailAutoComplete;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Emojis;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OnlineImageSearch;
using Prism.Commands;
using IComposeWindowCommands = OfficeSuite.Organizer.Wpf.Core.IComposeWindowCommands;
using ILogger = OfficeSuite.Framework.ILogger;
using Task = System.Threading.Tasks.Task;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace OfficeSuite.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for ComposeEmailView.xaml
	/// </summary>
	public partial class ComposeEmailView : UserControlBase
	{
		private readonly ILogger logger;
		private readonly IFileSystem fileSystem;
		private readonly IUserManager userManager;
		private readonly IApplication application;
		private readonly ISignatureService signatureService;
		private readonly ILayoutSettings layoutSettings;
		private readonly IEmojiWindowService emojiWindowService;

		#region Fields

		/// <summary>
		/// Bubbles up the tree when the editor gains focus.
		/// </summary>
		public static readonly RoutedEvent BrowserFocusedEvent = EventManager.RegisterRoutedEvent(
				nameof(BrowserFocusedEvent),
				RoutingStrategy.Bubble,
				typeof(RoutedEventHandler),
				typeof(ComposeEmailView));

		/// <summary>
		/// Bubbles up the tree when keyboard focus enters the recipient, copy or subject fields.
		/// </summary>
		public static readonly RoutedEvent InputSelectionCapturedEvent = EventManager.RegisterRoutedEvent(
				nameof(InputSelectionCapturedEvent),
				RoutingStrategy.Bubble,
				typeof(RoutedEventHandler),
				typeof(ComposeEmailView));

		public event RoutedEventHandler BrowserFocused
		{
			add => AddHandler(BrowserFocusedEvent, value);
			remove => RemoveHandler(BrowserFocusedEvent, value);
		}

		public event RoutedEventHandler InputSelectionCaptured
		{
			add => AddHandler(InputSelectionCapturedEvent, value);
			remove => RemoveHandler(InputSelectionCapturedEvent, value);
		}

		public static readonly DependencyProperty CurrentFontNameProperty =
			DependencyProperty.Register(
				nameof(CurrentFontName),
				typeof(string),
				typeof(ComposeEmailView));

		public string CurrentFontName
		{
			get => (string)GetValue(CurrentFontNameProperty);
			set => SetValue(CurrentFontNameProperty, value);
		}

		/// <summary>
		/// The default of 100 applies until a stored zoom level is loaded.
		/// </summary>
		public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
			nameof(ZoomLevel),
			typeof(double),
			typeof(ComposeEmailView),
			new PropertyMetadata(100.0, OnZoomLevelPropertyChanged));

		public double ZoomLevel
		{
			get => (double)GetValue(ZoomLevelProperty);
			set => SetValue(ZoomLevelProperty, value);
		}

		private static void OnZoomLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ComposeEmailView view)
			{
				view.SaveZoomLevel((double)e.NewValue);
			}
		}

		private void SaveZoomLevel(double value)
		{
			// Writes the setting only when the value really differs. Loading sets ZoomLevel from
			// this same setting, so without this check every load would write the stored value
			// back.
			if (!DoubleUtil.AreClose(layoutSettings.ComposeWindowMailViewerZoomLevel, value))
			{
				layoutSettings.ComposeWindowMailViewerZoomLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets the command that replaces the mail signature with the one identified by the <c>AccountSignature.Id</c>.
		/// Default value is <value>null</value>. Must be externally observed.
		/// </summary>
		/// <value>The account signature command.</value>
		public DelegateCommand<ulong?> ChangeSignatureCommand { get; set; }

		/// <summary>
		/// Gets or sets the command that opens the Account Signatures window.
		/// Default value is <value>null</value>. Must be externally observed.
		/// </summary>
		/// <value>The open account signatures window command.</value>
		public DelegateCommand OpenAccountSignaturesWindow { get; set; }

		/// <summary>
		/// Gets or sets the insert picture command.
		/// Default value is <value>null</value>. Must be externally observed.
		/// </summary>
		/// <value>The insert picture command.</value>
		public DelegateCommand InsertPictureCommand { get; set; }

		/// <summary>
		/// Gets the insert online picture command
		/// Default value is <value>null</value>. Must be externally observed.
		/// </summary>
		public DelegateCommand InsertOnlinePictureCommand { get; }

		/// <summary>
		/// Gets or sets the command that performs an insert table operation in the editor. 
		/// </summary>
		public DelegateCommand<object> InsertTableCommand { get; set; }

		/// <summary>
		/// Gets or sets the command that performs an insert custom table operation in the editor.
		/// </summary>
		public DelegateCommand InsertCustomTableCommand { get; set; }

		/// <summary>
		/// Gets the command that performs an insert emoji operation in the editor.
		/// </summary>
		public DelegateCommand InsertEmojiCommand { get; }

		/// <summary>
		/// Gets the command that performs an insert link operation in the editor.
		/// </summary>
		public DelegateCommand InsertLinkCommand { get; }

		#endregion Fields

		#region Constructor

		/// <summary>
		/// The parameterless constructor used by XAML resolves each dependency through the service
		/// locator.
		/// </summary>
		public ComposeEmailView() : this(
			ServiceLocator.Current.GetInstance<ILogger>(),
			ServiceLocator.Current.GetInstance<IUserManager>(),
			ServiceLocator.Current.GetInstance<IApplication>(),
			ServiceLocator.Current.GetInstance<ISignatureService>(),
			ServiceLocator.Current.GetInstance<IEmojiWindowService>(),
			ServiceLocator.Current.GetInstance<ILayoutSettings>(),
			ServiceLocator.Current.GetInstance<IFileSystem>())
		{
		}

		public ComposeEmailView(
			ILogger logger,
			IUserManager userManager,
			IApplication application,
			ISignatureService signatureService,
			IEmojiWindowService emojiWindowService,
			ILayoutSettings layoutSettings,
			IFileSystem fileSystem)
		{
			this.logger = logger;
			this.userManager = userManager;
			this.application = application;
			this.signatureService = signatureService;
			this.emojiWindowService = emojiWindowService;
			this.layoutSettings = layoutSettings;
			this.fileSystem = fileSystem;

			// The named elements are null until InitializeComponent runs, so the event hookups
			// must come after it.
			InitializeComponent();

			htmlEditor.ContentLoaded += HtmlEditorOnContentLoaded;
			htmlEditor.FocusAcquired += HtmlEditorOnFocusAcquired;
			htmlEditor.BrowserContextMenu.Opening += BrowserContextMenuOnOpening;
			// What the editor's page tells goes to the view model's commands: its start (which starts the autosave),
			// a pasted image, dropped files, pasted messages or message parts and a paste with nothing to paste.
			htmlEditor.EditorInitialized += (sender, e) => (DataContext as ComposeEmailViewModel)?.EditorInitializedCommand.Execute();
			htmlEditor.ImagePasted += (sender, e) => (DataContext as ComposeEmailViewModel)?.ImagePastedCommand.Execute();
			htmlEditor.FileListDropped += (sender, e) => (DataContext as ComposeEmailViewModel)?.FileListDroppedCommand.Execute(e.DroppedFiles.ToArray());
			htmlEditor.MailMessagesPasted += (sender, e) => (DataContext as ComposeEmailViewModel)?.MailMessagesPastedCommand.Execute(e.Items);
			htmlEditor.MailMessagePartsPasted += (sender, e) => (DataContext as ComposeEmailViewModel)?.MailMessagePartsPastedCommand.Execute(e.Items);
			htmlEditor.EmptyClipboardPasted += (sender, e) => (DataContext as ComposeEmailViewModel)?.EmptyClipboardPastedCommand.Execute();

			this.Loaded += ComposeEmailView_Loaded;
			
			// A null signature id is passed on as 0.
			this.ChangeSignatureCommand = new DelegateCommand<ulong?>(signatureId => OnChangeSignatureCommandExecuted(signatureId ?? 0));
			this.OpenAccountSignaturesWindow = new DelegateCommand(OnOpenAccountSignaturesWindowExecuted);
			// IsActive is set so that a Prism CompositeCommand that monitors command activity
			// includes this command.
			this.InsertPictureCommand = new DelegateCommand(OnInsertPictureExecuted, () => EditorFocused) { IsActive = true };
			this.InsertOnlinePictureCommand = new DelegateCommand(
				() => InsertOnlinePicture().Forget(logger),
				InsertOnlinePictureCanExecute) { IsActive = true };
			this.InsertTableCommand = new DelegateCommand<object>(OnInsertTableExecuted, InsertTableCanExecute) { IsActive = true };
			this.InsertCustomTableCommand = new DelegateCommand(OnInsertCustomTableExecuted, InsertCustomTableCanExecute) { IsActive = true };
			this.InsertEmojiCommand = new DelegateCommand(InsertEmoji, InsertEmojiCanExecute) { IsActive = true };
			this.InsertLinkCommand = new DelegateCommand(OnInsertLinkExecuted, InsertLinkCanExecute) { IsActive = true };

			composeEmailInputControls.IsKeyboardFocusWithinChanged += ComposeEmailInputControls_IsKeyboardFocusWithinChanged;

			ComposeAddressBoxTextBox.LostKeyboardFocus += AddressBox_LostKeyboardFocus;
			ComposeAddressBoxTextBox.GotKeyboardFocus += AddressBox_GotKeyboardFocus;
			BccTextBoxPanel.LostKeyboardFocus += AddressBox_LostKeyboardFocus;
			CcTextBoxPanel.LostKeyboardFocus += AddressBox_LostKeyboardFocus;

			// A weak subscription, so the application's IsOnlineChanged event does not keep this
			// view alive. Online picture insertion also depends on IsOnline, so its state must be
			// re-queried here.
			WeakEventManager<IApplication, EventArgs>.AddHandler(
				application,
				nameof(application.IsOnlineChanged),
				(o, a) =>
				{
					InsertOnlinePictureCommand.RaiseCanExecuteChanged();
				});
		}

		private void AddressBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Paired with the removal in AddressBox_LostKeyboardFocus. Only the To box applies it,
			// while Cc and Bcc only remove it.
			htmlEditor.Apply_MAIL_4797_FixIncorrectSelectionFix();
		}

		/// <summary>
		/// Text typed into an address box and committed without a suggestion (Enter, ';', ',', Tab, pasted or left
		/// behind) becomes a recipient of that box's list, as the view model makes it from an address (a group's name
		/// becomes the group).
		/// </summary>
		private void AddressBox_CustomItemAdded(object sender, CustomItemAddedEventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(e.SearchText)
				&& sender is EmailAutoCompleteTextBox addressBox
				&& DataContext is IMailAddressesBoxViewModel<RecipientViewModel> viewModel)
			{
				addressBox.SelectedItems.Add(viewModel.GetRecipientViewModel(new OfficeSuite.Organizer.Core.EmailAddress { Address = e.SearchText.Trim() }));
			}
		}

		private void AddressBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Check for the dropdown click of the account box.
			// Its a WinFormsHost, checking against it's type is cleaner than checking if the names start with
			// "PART_DropDown".
			if (e.NewFocus != null && e.NewFocus.GetType() != typeof(System.Windows.Forms.Integration.WindowsFormsHost))
			{
				// Focus moving into a WindowsFormsHost, or to no element, keeps the fix applied.
				htmlEditor.Remove_MAIL_4797_IncorrectSelectionFix();
			}
		}

		private void BrowserContextMenuOnOpening()
		{
			// Link command states are refreshed each time the editor's context menu opens.
			htmlEditor.RaiseCanExecuteLinkCommandsAsync().Forget(logger);
		}

		private void ComposeEmailInputControls_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only entering the input fields clears EditorFocused. Leaving them does not set it
			// back; only the editor's FocusAcquired does that.
			if (composeEmailInputControls.IsKeyboardFocusWithin)
			{
				RaiseEvent(new RoutedEventArgs(InputSelectionCapturedEvent));
				EditorFocused = false;
			}
		}

		private void HtmlEditorOnFocusAcquired(object sender, EventArgs e)
		{
			RaiseEvent(new RoutedEventArgs(BrowserFocusedEvent));
			EditorFocused = true;
		}

		private void ComposeEmailView_Loaded(object sender, RoutedEventArgs e)
		{
			MailComposerWindow parentWindow = Window.GetWindow(this) as MailComposerWindow;

			if (parentWindow != null)
			{
				parentWindow.WindowClosing -= Window_WindowClosing;
				parentWindow.Closed -= Window_Closed;
				parentWindow.WindowClosing += Window_WindowClosing;
				parentWindow.Closed += Window_Closed;
			}
			else
			{
				return;
			}

			IComposeWindowCommands commands = parentWindow.GetComposeWindowCommands();

			var viewModel = DataContext as ComposeEmailViewModel;

			// Existing bindings are cleared before binding again, so a repeated Loaded does not
			// register each command twice.
			CompositeCommandBindings.Clear(this);			
			CompositeCommandBindings.Bind(this, commands.Send, () => viewModel.SendCommand, viewModel.SendCommand);
			CompositeCommandBindings.Bind(this, commands.Save, () => viewModel.SaveCommand, viewModel.SaveCommand);
			CompositeCommandBindings.Bind(this, commands.InsertEmoji, () => this.InsertEmojiCommand, this.InsertEmojiCommand);
			CompositeCommandBindings.Bind(this, commands.InsertAttachment, () => viewModel.AttachCommand, viewModel.AttachCommand);
			CompositeCommandBindings.Bind(this, commands.InsertPicture, () => this.InsertPictureCommand, this.InsertPictureCommand);
			CompositeCommandBindings.Bind(this, commands.InsertOnlinePicture, () => this.InsertOnlinePictureCommand, this.InsertOnlinePictureCommand);
			CompositeCommandBindings.Bind(this, commands.InsertTable, () => this.InsertTableCommand, this.InsertTableCommand);
			CompositeCommandBindings.Bind(this, commands.InsertLink, () => this.InsertLinkCommand, this.InsertLinkCommand);
			CompositeCommandBindings.Bind(this, commands.Print, () => htmlEditor.PrintCommand, htmlEditor.PrintCommand);
			CompositeCommandBindings.Bind(this, commands.Undo, () => htmlEditor.UndoCommand, htmlEditor.UndoCommand);
			CompositeCommandBindings.Bind(this, commands.Redo, () => htmlEditor.RedoCommand, htmlEditor.RedoCommand);
			// Runs after the bindings. Assigning the stored value fires
			// OnZoomLevelPropertyChanged, which SaveZoomLevel then ignores because the values
			// match. If the stored value is 100, the default, no change callback fires at all.
			ZoomLevel = layoutSettings.ComposeWindowMailViewerZoomLevel;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// Releases this view's composite command bindings when the window closes.
			CompositeCommandBindings.Clear(this);
		}

		private void Window_WindowClosing(object sender, WindowClosingEventArgs e)
		{
			// The closing event is forwarded to the view model only if it implements
			// ICloseNotifiable.
			if (DataContext is ICloseNotifiable closeNotifiable)
			{
				closeNotifiable.OnClosing(e);
			}
		}

		/// <summary>
		/// Uses the dispatcher to focus the WebView after activating the window. Currently not used.
		/// </summary>
		/// <param name="sender">The parent window.</param>
		/// <param name="e">The event args.</param>
		private void ParentWindow_Activated(object sender, System.EventArgs e)
		{
			System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
			{
				// Dispatched so it runs after activation finishes. The editor takes focus only
				// when nothing else holds keyboard focus.
				if (System.Windows.Input.Keyboard.FocusedElement == null)
				{
					htmlEditor.SetFocus();
				}
			});
		}


		/// <summary>
		/// Handles the <see cref="ChangeSignatureCommand"/> command event.
		/// </summary>
		/// <param name="signatureId">An ID identifying the <c>AccountSignature</c> object.</param>
		private void OnChangeSignatureCommandExecuted(ulong signatureId)
		{
			// if this account doesn't support signature, request purchase
			if (userManager.User.SubscriptionType != SubscriptionType.Premium
			    && signatureService.GetSystemDefaultSignature()?.Id != signatureId)
			{
				// Reached only for non-Premium users choosing a signature other than the system
				// default. If the view has no window, no dialog is shown and the signature stays
				// unchanged.
				var window = Window.GetWindow(this);
				if (window != null)
				{
					ServiceLocator.Current.GetInstance<ILockedFeatureDialogService>()
						.ShowLockedFeatureDialog(Strings.LockedFeatureType_AddCustomSignature, window,
							TriggeredBySource.PremiumFeature);
				}
			}
			else
			{
				// Premium users, and anyone choosing the system default signature, get the
				// signature swapped directly.
				Editor.ChangeSignature(signatureId);
			}
		}

		/// <summary>
		/// Opens the Account Signatures window.
		/// </summary>
		private void OnOpenAccountSignaturesWindowExecuted()
		{
			var win = new AccountSignatureWindow(null);

			win.ShowDialog();
		}

		private void InsertEmoji()
		{
			try
			{
				emojiWindowService.ShowInsertEmojiWindow(
					Window.GetWindow(this),
					(DataContext as ComposeEmailViewModel)?.InsertEmojiViewModel,
					false);
			}
			catch (Exception e)
			{
				logger.LogError(e);
			}
		}

		private bool InsertEmojiCanExecute()
		{
			return EditorFocused;
		}


		/// <summary>
		/// Handles the <see cref="InsertPictureCommand"/> command event.
		/// </summary>
		private void OnInsertPictureExecuted()
		{
			if (DataContext is ComposeEmailViewModel viewModel)
			{
				viewModel.InsertPictureCommand.Execute();
			}
		}

		private async Task InsertOnlinePicture()
		{
			using var imageResults = OnlineGallery.ShowGallery(
				new[] { "image/jpg", "image/jpeg", "image/png", "image/bmp" },
				fileSystem: fileSystem,
				owner: Window.GetWindow(this));

			if (imageResults != null)
			{
				// Images are inserted one after another, each awaited in turn. A failure on one
				// image, including the DataContext cast, is logged and the rest still proceed.
				foreach (var image in imageResults)
				{
					try
					{
						await ((ComposeEmailViewModel)DataContext).OnInsertPictureExecutedAsync(image.Path);
					}
					catch (Exception e)
					{
						logger.LogError(e);
					}
				}
			}
		}

		public static readonly DependencyProperty EditorFocusedProperty
			= DependencyProperty.Register(
				nameof(EditorFocused),
				typeof(bool),
				typeof(ComposeEmailView),
				new PropertyMetadata(false, OnEditorFocusedChanged));

		public bool EditorFocused
		{
			get => (bool)GetValue(EditorFocusedProperty);
			set => SetValue(EditorFocusedProperty, value);
		}

		private static void OnEditorFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ComposeEmailView view)
			{
				// Every insert command's CanExecute reads EditorFocused, so all of them are
				// re-queried whenever it changes.
				view.InsertPictureCommand.RaiseCanExecuteChanged();
				view.InsertOnlinePictureCommand.RaiseCanExecuteChanged();
				view.InsertTableCommand.RaiseCanExecuteChanged();
				view.InsertCustomTableCommand.RaiseCanExecuteChanged();
				view.InsertEmojiCommand.RaiseCanExecuteChanged();
				view.InsertLinkCommand.RaiseCanExecuteChanged();
			}
		}

		private bool InsertOnlinePictureCanExecute()
		{
			return EditorFocused && application.IsOnline;
		}

		/// <summary>
		/// Handles the InserTableCommand command event.
		/// </summary>
		/// <param name="parameter">The desired number of rows and columns.</param>
		private void OnInsertTableExecuted(object parameter)
		{
			// Any parameter that is not a Size is ignored. Height gives the rows and Width the
			// columns, each truncated to int. For example, new Size(4, 3) inserts 3 rows and 4
			// columns.
			if (parameter is Size)
			{
				var tableArgs = (Size)parameter;
				Editor.InsertTable((int)tableArgs.Height, (int)tableArgs.Width);
			}
		}

		private bool InsertTableCanExecute(object parameter)
		{
			return EditorFocused;
		}

		/// <summary>
		/// Handles the InserCustomTableCommand command event.
		/// </summary>
		private void OnInsertCustomTableExecuted()
		{
			// The custom table dialog is limited to 63 columns and 100 rows.
			InsertTableControlViewModel viewModel = new InsertTableControlViewModel
			{
				MaxColumns = 63,
				MaxRows = 100
			};

			InsertTableDialog dialog = new InsertTableDialog { DataContext = viewModel };
			dialog.Owner = Window.GetWindow(this);
			dialog.ShowDialog();
			// Inserts only when the dialog closes with true. A false or null result inserts
			// nothing.
			if (dialog.DialogResult.HasValue && dialog.DialogResult.Value)
			{
				Editor.InsertTable((int)viewModel.NumberRows, (int)viewModel.NumberColumns);
			}
		}

		private bool InsertCustomTableCanExecute()
		{
			return EditorFocused;
		}

		public MailEditor.MailEditor Editor => htmlEditor;

		/// <summary>
		/// Handles the InserLinkCommand command event.
		/// </summary>
		private void OnInsertLinkExecuted()
		{
			Editor.InsertLinkCommand.Execute(null);
		}

		private bool InsertLinkCanExecute()
		{
			// Also requires the editor's own link command to be executable.
			return EditorFocused && Editor.InsertLinkCommand.CanExecute(null);
		}

		/// <summary>
		/// Once the editor's content has loaded, the editor takes the focus if the window is active.
		/// </summary>
		private void HtmlEditorOnContentLoaded(object sender, EventArgs e)
		{
			FocusEditorIfWindowActive();
		}

		private void FocusEditorIfWindowActive()
		{
			var window = Window.GetWindow(this);
			// Acts only while the window is active, so a background window does not pull focus.
			// The window is focused first and then the editor.
			if (window?.IsActive == true)
			{
				window.Focus();
				htmlEditor.SetFocus();
			}
		}

		#endregion Methods
	}
}
