/*
 * Base for converters that turn an opened file into an editable document. Subclasses decide which
 * files qualify and perform the conversion. This class adds the file-existence check,
 * case-insensitive iWork extension matching and the convert-and-open confirmation. A "do not ask
 * again" answer is saved in the file-opening settings, and later confirmations return true without
 * showing the dialog.
 */
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Windows;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MiraLor.FileOpening;

public abstract class OpenFileConverterBase : IOpenFileConverter
{
	private readonly ISharedSettingsRepository settingsRepository;

	protected OpenFileConverterBase(ISharedSettingsRepository settingsRepository, IDocumentDialogService dialogService)
	{
		this.settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
		DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
	}

	public abstract bool ShouldConvert(string fileName);

	public abstract Task<string> ConvertAsync(string sourceFilePath);

	protected IDocumentDialogService DialogService { get; }

	public virtual string[] AppleiWorkFileExtensions => Array.Empty<string>();
	/// <summary>
	/// The base list is empty, so no extension matches unless a subclass supplies extensions.
	/// </summary>
	public bool ShouldConvertiWorkFile(string extension) => AppleiWorkFileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase);

	public bool NeedsConversion(string filePath)
	{
		// A missing file returns false without asking the subclass.
		return File.Exists(filePath) && ShouldConvert(filePath);
	}

	/// <summary>
	/// Override this in platform implementations to return <see langword="true"/> when a
	/// format should be converted without showing the confirmation dialog.
	/// </summary>
#pragma warning disable CA1822 // virtual hook intentionally kept as instance method (overridable)
	protected virtual bool IsConfirmationExempt(string sourceFileName) => false;

	public bool ConfirmConvertAndOpen(string sourceFileName)
	{
		// Exempt formats or a saved opt-out return true at once, with no dialog.
		if (IsConfirmationExempt(sourceFileName) ||
		    this.settingsRepository.Read<IOpenFileConverterSettings>().ConvertAndOpenConfirmationIsDisabled)
		{
			return true;
		}

		// Extract the file extension and convert it to uppercase for display in the dialog
		var extension = Path.GetExtension(sourceFileName)?.TrimStart('.').ToUpperInvariant();
		var (open, doNotAskAgain) = DialogService.ShowConvertAndOpenConfirmation(extension);
		// The opt-out is saved only when the user chose to open, so declining never turns off
		// later prompts.
		if (open && doNotAskAgain)
		{
			settingsRepository.Write(settings => settings.ConvertAndOpenConfirmationIsDisabled = true);
		}

		return open;
	}
}
