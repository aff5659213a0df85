/*
 * Decides whether an opened PDF or Apple iWork file should be converted to the app's own office
 * format, and runs that conversion. Target formats come from the IConversionFormatsProvider, and
 * feature locks are checked before each conversion and may show an unlock or restriction dialog. A
 * PdfConverter or AppleIWorkFilesConverter writes into a temp path and runs through the dialog
 * service, whose returned string is the result. A refused or still-locked feature ends in
 * OperationCanceledException.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.FilesConversion;
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using System;
using System.IO;
using System.Threading.Tasks;

namespace MiraLor.FileOpening;

public class OfficeOpenFileConverter : OpenFileConverterBase
{
	private readonly TempData tempData = new();
	private readonly IBrivoViaService brivoViaService;
	private readonly ILogger logger;
	private readonly IApplicationMode applicationMode;
	private readonly IFunctionalitySupport functionalitySupport;
	private readonly IFeatureLocker featureLocker;
	private readonly ILockedFeatures lockedFeatures;
	private readonly ILockedFeatureDialogService lockedFeatureDialogService;
	private readonly ILockedFeatureDialogFactory lockedFeatureDialogFactory;
	private readonly IConversionFormatsProvider conversionFormats;

	public OfficeOpenFileConverter(ISharedSettingsRepository settingsRepository,
		IDocumentDialogService dialogService, IBrivoViaService brivoViaService,
		ILogger logger, IApplicationMode applicationMode, IFunctionalitySupport functionalitySupport,
		IFeatureLocker featureLocker, ILockedFeatures lockedFeatures,
		ILockedFeatureDialogService lockedFeatureDialogService, ILockedFeatureDialogFactory lockedFeatureDialogFactory,
		IConversionFormatsProvider conversionFormats)
		: base(settingsRepository, dialogService)
	{
		// Every dependency is required; a null one throws ArgumentNullException at construction.
		this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
		this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
		this.applicationMode = applicationMode ?? throw new ArgumentNullException(nameof(applicationMode));
		this.functionalitySupport = functionalitySupport ?? throw new ArgumentNullException(nameof(functionalitySupport));
		this.featureLocker = featureLocker ?? throw new ArgumentNullException(nameof(featureLocker));
		this.lockedFeatures = lockedFeatures ?? throw new ArgumentNullException(nameof(lockedFeatures));
		this.lockedFeatureDialogService = lockedFeatureDialogService ?? throw new ArgumentNullException(nameof(lockedFeatureDialogService));
		this.lockedFeatureDialogFactory = lockedFeatureDialogFactory ?? throw new ArgumentNullException(nameof(lockedFeatureDialogFactory));
		this.conversionFormats = conversionFormats ?? throw new ArgumentNullException(nameof(conversionFormats));
	}

	public override bool ShouldConvert(string fileName)
	{
		bool result = false;
		// When conversion is not supported, no file is converted whatever its extension.
		if (functionalitySupport.SupportsConvert)
		{
			var isPdfFile = IsPdfFile(fileName);
			// For "notes.pdf" in Slides, ConvertFromPdfFormat is null, so the result is false
			// unless ".pdf" is listed as an iWork extension.
			result = (isPdfFile && ShouldConvertPdf()) || ShouldConvertiWorkFile(Path.GetExtension(fileName));
		}

		return result;
	}

	public override string[] AppleiWorkFileExtensions => conversionFormats.AppleiWorkFileExtensions;

	public override async Task<string> ConvertAsync(string sourceFilePath)
	{
		// Tried in the same order as ShouldConvert. A file that matches neither check throws, so
		// callers check ShouldConvert first.
		if (ShouldConvertiWorkFile(Path.GetExtension(sourceFilePath)))
		{
			return await ConvertFromiWorkFile(sourceFilePath);
		}
		else if (IsPdfFile(Path.GetFileName(sourceFilePath)) && ShouldConvertPdf())
		{
			return await ConvertFromPDF(sourceFilePath);
		}
		else
		{
			throw new Exception(string.Format("Only pdf and iWork files can be converted, check your source file {0}",sourceFilePath));
		}
	}

	private async Task<string> ConvertFromPDF(string pdfFilePath)
	{
		// Only reached after ShouldConvertPdf returned true, so the format is not null here.
		var targetFormat = conversionFormats.ConvertFromPdfFormat!.Value;

		// The lock is checked again after the dialog closes, because the dialog may unlock the
		// feature. If it is still locked, the conversion is cancelled.
		if (featureLocker.ShouldLock("Convert From PDF"))
		{
			var lockedFeatureViewModel = GetConvertPdfLockedFeatureViewModel(applicationMode.IsOneOff);
			lockedFeatureDialogFactory.Create(lockedFeatureViewModel, TriggeredBySource.OfficeApp).ShowDialog();
			//did not unlock the feature
			if (featureLocker.ShouldLock("Convert From PDF"))
			{
				throw new OperationCanceledException();
			}
		}

		// The format name is lowercased, so DOCX is passed as "docx".
		var output = tempData.GetPDFTempFilePath(targetFormat.ToString().ToLower());
		FileConvertParameters fileContvertParameters = new(pdfFilePath, output);
		PdfConverter converter = new(targetFormat.ToString(), brivoViaService, logger, fileContvertParameters);
		return await DialogService.ShowConvertToOfficeDocument(converter, fileContvertParameters);
	}

	private async Task<string> ConvertFromiWorkFile(string iWorkFilePath)
	{
		if (AppleIWorkFileConversionIsAllowed())
		{
			// Unlike the PDF path, the format name is passed without lowercasing, as "DOCX".
			var targetFormat = conversionFormats.AppleiWorkFileExportFormat!.Value.ToString();
			var output = tempData.GetiWorkTempFilePath(targetFormat);
			FileConvertParameters fileContvertParameters = new(iWorkFilePath, output);
			AppleIWorkFilesConverter converter = new(targetFormat, brivoViaService, logger, fileContvertParameters);
			return await DialogService.ShowConvertToOfficeDocument(converter, fileContvertParameters);
		}

		throw new OperationCanceledException();
	}

	private bool AppleIWorkFileConversionIsAllowed()
	{
		// When locked, one-off mode gets a plain message and other modes get the locked-feature
		// dialog. The lock is not checked again afterwards, so this attempt is cancelled either
		// way.
		if (featureLocker.ShouldLock("Convert From Apple iWork File"))
		{
			if (applicationMode.IsOneOff)
			{
				GaldeTix.Show(SharedStrings.ConvertiWorkFileOneOffRestrictionDialogMessage,
					EldaNix.ApplicationName, GaldeTixButton.OK);
			}
			else
			{
				lockedFeatureDialogService.ShowLockedFeatureDialog("Convert From Apple iWork File",
					triggeredBy: TriggeredBySource.OfficeApp);
			}
			return false;
		}

		// An unlocked conversion is still refused when the application has no iWork target format.
		return conversionFormats.AppleiWorkFileExportFormat != null;
	}

	private LockedFeatureViewModel GetConvertPdfLockedFeatureViewModel(bool isOneOff)
	{
		lockedFeatures.TryGetFeature("Convert From PDF", out var lockedFeatureViewModel);
		if (isOneOff)
		{
			// One-off mode replaces the looked-up model with a one-off variant that keeps the
			// original image.
			lockedFeatureViewModel = new OneOffPdfConvertLockedFeatureViewModel("Convert From PDF",
				lockedFeatureViewModel.ImageSource, new string[] { "OneOffConvertPdfRelatedFeature", "ExpandDriveStorageRelatedFeatureText" });
		}
		return lockedFeatureViewModel;
	}

	private bool ShouldConvertPdf()
	{
		return conversionFormats.ConvertFromPdfFormat != null;
	}

	/// <summary>
	/// Matches the suffix of the whole string ignoring case, so "REPORT.PDF" counts.
	/// </summary>
	private static bool IsPdfFile(string fileName) => fileName.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase);
}
