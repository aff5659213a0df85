/*
 * Lets the user browse a local folder tree and save the current document there. The filter limits
 * the listing to the selected file type, and changing that type rewrites the extension of
 * FileName. SaveCommand is enabled only for a valid name while not syncing. Save builds the path
 * under the current root, asks before replacing an existing file, raises SaveStarted, and then
 * calls SaveCore, which subclasses can override.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.FileSystemInteractions;
using MiraLor.OfficeSuiteUrl;
using QuareFen.BrivoVia;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.Presentation.FileNames;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

public class SaveAsLocalViewModel : LocalBrowserViewModel, ISaveAsViewModel
{
    private readonly SaveAsFilesFilter filter;
    private readonly LocalNameValidator nameValidator;

    private string fileName;
    private FileType selectedFileType;

    public SaveAsLocalViewModel(
        string root,
        IOfficeSuiteUrlBuilder urlBuilder,
        CommonDialogService dialogService,
        SupportedFileTypes fileTypes,
        IBrivoViaService brivoVia,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations)
        : base(root, urlBuilder, dialogService, brivoVia, telreZoIntegration, telreZoLocations)
    {
        filter = new SaveAsFilesFilter();
        nameValidator = new LocalNameValidator();

        // FileTypes[0] is selected first, so fileTypes.Get() must return at least one type.
        FileTypes = new ObservableCollection<FileType>(fileTypes.Get());
        SelectedFileType = FileTypes[0];
        filter.FileType = SelectedFileType;
        Filter = filter.FilterByExtension;
        // ObservesProperty re-checks CanExecuteSave whenever FileName or Syncing changes.
        SaveCommand = new DelegateCommand(Save, CanExecuteSave)
            .ObservesProperty(() => FileName)
            .ObservesProperty(() => Syncing);
    }

    public string FileName
    {
        get => fileName;
        set
        {
            SetProperty(ref fileName, value);
            // FileNameContainsInvalidSymbols is derived from FileName, so its change is announced
            // together with it.
            RaisePropertyChanged(nameof(FileNameContainsInvalidSymbols));
        }
    }

    public ICommand SaveCommand { get; }

    public event EventHandler SaveStarted;

    public ObservableCollection<FileType> FileTypes { get; }
    public FileType SelectedFileType
    {
        get => selectedFileType;
        set
        {
            // A null selection is ignored and the previous type stays in effect.
            if (value is not null)
            {
                SetProperty(ref selectedFileType, value);
                filter.FileType = value;
                Filter = filter.FilterByExtension;
                // Swaps the name's extension for the new type's first extension, so "report.docx"
                // becomes "report.rtf" when that type's first extension is ".rtf".
                FileName = Path.ChangeExtension(FileName, GetSelectedFileType());
            }
        }
    }

    public bool FileNameContainsInvalidSymbols => string.IsNullOrWhiteSpace(FileName)
        || !IsValidFileName();

    public void Refresh(string preferedFilePath)
    {
        LoadFileInfosForFile(preferedFilePath);
    }

    protected virtual async Task SaveCore(string fullPath, string fileType, string saveExtension)
    {
        await ((MSWindow)EldaNix.Current.MainWindow).SaveAsLocalFile(fullPath, fileType, saveExtension);
    }

    protected override void SelectFileInfo(LocalFileInfoViewModel selectedFileInfo)
    {
        // Picking a directory leaves FileName alone; picking a file copies its name into FileName.
        if (!selectedFileInfo.IsDirectory)
        {
            FileName = selectedFileInfo.Name;
        }
    }

    protected virtual void OnSaveStarted(EventArgs e)
    {
        SaveStarted?.Invoke(this, e);
    }

    private async void Save()
    {
        try
        {
            var saveFileName = GetFileNameWithExtension(FileName, SelectedFileType.FileExtenstions.First());
            var fullPath = Path.Combine(GetCurrentRoot(), saveFileName);
            var fileType = GetSelectedFileType();
            // When a file already exists, only a Yes answer continues; otherwise the method
            // returns before SaveStarted is raised.
            if (File.Exists(fullPath) && !IsOkToReplace(saveFileName))
            {
                return;
            }
            OnSaveStarted(EventArgs.Empty);            
            await SaveCore(fullPath, fileType, SelectedFileType.Extension);
        }
        catch (Exception ex)
        {
            // Save is async void, so every failure, including one from SaveCore, has to be handled
            // here: it is logged and a generic error is shown.
            Log.WriteRelease(nameof(SaveAsLocalViewModel), $"Failed to save file {ex}");
            dialogService.ShowGenericError();
        }
    }

    /// <summary>
    /// The first extension of the selected type serves both as the file type string and as the
    /// extension written into FileName.
    /// </summary>
    private string GetSelectedFileType() => SelectedFileType.FileExtenstions.First();

    private bool IsValidFileName()
    {
        string fileNameWithExtension;

        try
        {
            fileNameWithExtension = GetFileNameWithExtension(FileName, SelectedFileType.FileExtenstions.First());

            // A name that is only an extension, such as ".docx", has nothing left before it and is
            // rejected.
            if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(fileNameWithExtension)))
            {
                return false;
            }
        }
        catch (ArgumentException)
        {
            // Path methods can throw ArgumentException for malformed names; such names count as
            // invalid rather than failing.
            return false;
        }

        return nameValidator.IsLegal(fileNameWithExtension);
    }

    private bool IsOkToReplace(string fileName)
    {
        string message = string.Format(SharedStrings.FileAskForReplaceMessage, fileName);
        string caption = SharedStrings.OfficeSuiteDriveDialogTitle;

        // Replacement is allowed only when the user answers Yes in the message box.
        if (((IMessageBoxDialogService)dialogService).ShowMessageBox(message, caption, GaldeTixButton.YesNo, GaldeTixImage.Question) == GaldeTixResult.Yes)
        {
            return true;
        }

        return false;
    }

    private bool CanExecuteSave()
    {
        // Syncing is checked first, so the file name is not validated while a sync is running.
        return !Syncing && IsValidFileName();
    }
}
