/*
 * Builds the app switcher's rows on first use: the first read of AppsDetails or CreateNewDocs
 * creates one row per module, then the "create new" entries, then refreshes install state. Rows
 * get their InstallablePackage from packageStates, keyed by the installer's package id, so rows
 * whose modules share a package id share one state object. Each create-new entry is tied to the
 * app row found for its module, so appsDetails must be built before createNewDocs. Both the first
 * build and RefreshInstalledAppsCommand call Refresh, which re-polls each package and logs any
 * failure without stopping the others.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Windows.Installations;

using MiraLor.Utils;
using MiraLor.Utils.UriProtocols;

using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.ViewModels.AppSwitcher;

public class AppSwitcherViewModel : BindableBase, IAppSwitcher
{
	private readonly IAppModuleInstaller installer;
	private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;

	private List<AppSwitchDetailsViewModel> appsDetails;
	private List<CreateNewDocDetailsViewModel> createNewDocs;
	private bool isInitialized;
	/// <summary>
	/// Keyed by package id rather than by module; if two modules return the same id, the second
	/// lookup reuses the first package.
	/// </summary>
	private readonly Dictionary<string, InstallablePackage> packageStates = new();

	public AppSwitcherViewModel(IAppModuleInstaller installer,
		QuareFen.Core.Contracts.Interfaces.ILogger logger)
	{
		this.installer = installer;
		this.logger = logger;
		// If the command runs before either list has been read, packageStates is still empty and
		// Refresh does nothing.
		RefreshInstalledAppsCommand = new DelegateCommand(Refresh);
	}

	public List<AppSwitchDetailsViewModel> AppsDetails
	{
		get
		{
			EnsureInitialized();
			return appsDetails;
		}
	}

	public List<CreateNewDocDetailsViewModel> CreateNewDocs
	{
		get
		{
			EnsureInitialized();
			return createNewDocs;
		}
	}

	public ICommand RefreshInstalledAppsCommand { get; }

	private void EnsureInitialized()
	{
		if (isInitialized)
		{
			return;
		}

		// The flag is set before the lists are built, so a getter reached again during
		// construction cannot start a second build.
		isInitialized = true;

		this.appsDetails = new List<AppSwitchDetailsViewModel>
		{
			new(CreateInstallablePackageIfNotPresent(Modules.Documents), logger)
			{
				AppIdentifier = InternationalStrings.DocumentsApplicationName,
				AppIconMoniker = "Docs_Icon_comparison_TWCC",
				Module = Modules.Documents
			},
			new(CreateInstallablePackageIfNotPresent(Modules.Sheets), logger)
			{
				AppIdentifier = InternationalStrings.SheetsApplicationName,
				AppIconMoniker = "Sheets_Icon_comparison_TWCC",
				Module = Modules.Sheets
			},
			new(CreateInstallablePackageIfNotPresent(Modules.Slides), logger)
			{
				AppIdentifier = InternationalStrings.SlidesApplicationName,
				AppIconMoniker = "Slides_Icon_comparison_TWCC",
				Module = Modules.Slides
			},
			new(CreateInstallablePackageIfNotPresent(Modules.PdfExtra), logger)
			{
				AppIdentifier = InternationalStrings.PdfApplicationName,
				AppIconMoniker = "PDFExtra_app",
				Module = Modules.PdfExtra
			},
			new(CreateInstallablePackageIfNotPresent(Modules.Mail), logger)
			{
				AppIdentifier = InternationalStrings.MailApplicationName,
				AppIconMoniker = "Mail",
				Module = Modules.Mail
			},
			new(CreateInstallablePackageIfNotPresent(Modules.Drive), logger)
			{
				AppIdentifier = InternationalStrings.TelreZoShortApplicationName,
				AppIconMoniker = "TelreZo",
				Module = Modules.Drive
			}
		};

		// FindAppsDetails searches appsDetails, so these entries must be created after it; if a
		// module had no row, Find would return null and the entry's constructor would throw
		// ArgumentNullException.
		this.createNewDocs = new List<CreateNewDocDetailsViewModel>
		{
			new(FindAppsDetails(Modules.Documents))
			{
				DocumentType = SharedStrings.AppSwitcherCreateDocumentLabel,
				IconMoniker = "CreateDocs",
				Module = Modules.Documents
			},
			new(FindAppsDetails(Modules.Sheets))
			{
				DocumentType = SharedStrings.AppSwitcherCreateSpreadsheetLabel,
				IconMoniker = "CreateSheets",
				Module = Modules.Sheets
			},
			new(FindAppsDetails(Modules.Slides))
			{
				DocumentType = SharedStrings.AppSwitcherCreatePresentationLabel,
				IconMoniker = "CreateSlides",
				Module = Modules.Slides
			},
			new CreateNewPdfDocDetailsViewModel(FindAppsDetails(Modules.PdfExtra))
			{
				DocumentType = SharedStrings.AppSwitcherCreatePdfLabel,
				IconMoniker = "CreateGalleTra",
				Module = Modules.PdfExtra
			}
		};

		Refresh();
	}

	/// <summary>
	/// List.Find returns the first row for the module, or null when there is none.
	/// </summary>
	private AppSwitchDetailsViewModel FindAppsDetails(Modules module)
	{
		return appsDetails.Find(app => app.Module == module);
	}

	private InstallablePackage CreateInstallablePackageIfNotPresent(Modules module)
	{
		string packageId = installer.GetPackageId(module);
		if (!packageStates.TryGetValue(packageId, out var value))
		{
			value = new InstallablePackage(installer, module);
			packageStates[packageId] = value;
		}

		return value;
	}

	/// <summary>
	/// Iterates over a copy of the values. Each package is updated in its own try, so one failure
	/// is logged and the remaining packages are still refreshed.
	/// </summary>
	private void Refresh()
	{
		foreach (var package in packageStates.Values.ToList())
		{
			try
			{
				package.UpdateInstallState();
			}
			catch (System.Exception ex)
			{
				this.LogError($"Failed to refresh App Switcher install state for module '{package.Module}'.", ex);
			}
		}
	}
}
