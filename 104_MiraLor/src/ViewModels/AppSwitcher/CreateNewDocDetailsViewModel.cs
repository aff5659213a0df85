/*
 * A "create new document" entry tied to one app row. When the app is installed, the command
 * launches the module through a protocol with new-file arguments; otherwise it asks the row to get
 * the app. The entry listens for the row's AppState changes to refresh its action id and whether
 * the command can run. The PDF subclass changes only the arguments, asking for a blank page of
 * fixed size.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using QuareFen.Modules;
using QuareFen.Windows.CommandLine;

using MiraLor.Utils.UriProtocols;

using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.ViewModels.AppSwitcher;

public class CreateNewDocDetailsViewModel : BindableBase
{
	private static readonly ProtocolLauncher ProtocolLauncher = new();
	private readonly AppSwitchDetailsViewModel appRow;
	private readonly DelegateCommand createCommand;

	public CreateNewDocDetailsViewModel(AppSwitchDetailsViewModel app)
	{
		ArgumentNullException.ThrowIfNull(app);

		appRow = app;
		createCommand = new DelegateCommand(ExecuteCreateCommand, CanExecuteCreateCommand);
		CreateCommand = createCommand;

		// Keeps CreateActionId and the command's enabled state in step with the row;
		// OnAppRowChanged reacts only to AppState changes.
		app.PropertyChanged += OnAppRowChanged;
	}

	public string IconMoniker { get; init; }

	public string DocumentType { get; init; }

	public Modules Module { get; init; }

	public ICommand CreateCommand { get; }

	/// <summary>
	/// Example: Installed gives "CreateNew"; NotInstalled, Installing or ErrorInstalling give
	/// "CreateNew-Get".
	/// </summary>
	public string CreateActionId => appRow.AppState switch
	{
		AppSwitcherAppStateEnum.Installed => "CreateNew",
		_ => "CreateNew-Get"
	};

	private void OnAppRowChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(AppSwitchDetailsViewModel.AppState))
		{
			RaisePropertyChanged(nameof(CreateActionId));
			createCommand.RaiseCanExecuteChanged();
		}
	}

	/// <summary>
	/// The command is disabled only while the app is uninstalling; every other state allows it,
	/// either to launch or to request the app.
	/// </summary>
	private bool CanExecuteCreateCommand()
	{
		return appRow.AppState != AppSwitcherAppStateEnum.Uninstalling;
	}

	private void ExecuteCreateCommand()
	{
		if (appRow.AppState != AppSwitcherAppStateEnum.Installed)
		{
			appRow.RequestGet();
			return;
		}

		string openNewFileArguments = CreateOpenNewFileArguments();
		ProtocolLauncher.Launch(Module, openNewFileArguments);
	}

	protected virtual string CreateOpenNewFileArguments() => ArgumentsBuilder.GetOpenNewFileArguments(true);
}

public class CreateNewPdfDocDetailsViewModel : CreateNewDocDetailsViewModel
{
	/// <summary>
	/// The page width and height passed to ArgumentsBuilder for the blank page.
	/// </summary>
	private const double Width = 612;
	private const double Height = 792;

	public CreateNewPdfDocDetailsViewModel(AppSwitchDetailsViewModel app) : base(app)
	{
	}

	protected override string CreateOpenNewFileArguments() =>
		ArgumentsBuilder.GetCreateNewFileWithBlankPageArguments(Width, Height);
}
