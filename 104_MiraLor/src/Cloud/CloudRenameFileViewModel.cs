using System;
using System.IO;
using System.Threading.Tasks;
using OfficeSuite.Localization;
using MiraLor.BrivoVia;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Rename prompt for a cloud file or folder. The prompt starts out holding the current name.
    /// </summary>
    class CloudRenameFileViewModel : OperationPromptViewModel
    {
        private string _fileKey;
        private string _oldFileName;
        private string _oldFileExtension;
        private bool _isFolder;
        private Predicate<string> _checkExistence;

        public CloudRenameFileViewModel(string fileKey, string oldFileName, bool isFolder, Predicate<string> checkExistence)
        {
            _fileKey = fileKey;
            _oldFileName = oldFileName;
            // Captured once, including the dot, e.g. ".docx". It is empty when the old name has no
            // extension.
            _oldFileExtension = System.IO.Path.GetExtension(oldFileName);
            _isFolder = isFolder;
            _checkExistence = checkExistence;

            this.PromptText = _oldFileName;
            this.Title = LocalizersRegistry.Localize("RenameDialogTitle");

            if (isFolder)
            {
                this.Text = LocalizersRegistry.Localize("RenameFolderDialogLabel");
            }
            else
            {
                this.Text = LocalizersRegistry.Localize("RenameFileDialogLabel");
            }

            this.WatermarkPromptText = LocalizersRegistry.Localize("RenameDialogWatermark");
        }

        /// <summary>
        /// For files, re-appends the old extension when the typed name lacks it, ignoring case.
        /// "report" becomes "report.docx", "Report.DOCX" stays, and "report.txt" becomes
        /// "report.txt.docx". Folder names are only trimmed.
        /// </summary>
        public string NewName
        {
            get
            {
                var name = this.PromptText.Trim();
                if (!_isFolder)
                {
                    if (string.Equals(Path.GetExtension(name), _oldFileExtension, StringComparison.InvariantCultureIgnoreCase) == false)
                    {
                        name += _oldFileExtension;
                    }
                }

                return name;
            }
        }

        protected override async Task CreateTaskForOperation()
        {
            if (this.CheckPromptText(out string errorMessage))
            {
                var name = this.NewName;

                // Writes the normalized name back so the prompt shows what is sent.
                this.PromptText = name;

                if (_isFolder)
                {
                    // Folder names get a trailing slash for Rename. The prompt keeps the name
                    // without it.
                    name += "/";
                }

                await BrivoVia.BrivoVia.Instance.Rename(_fileKey, name, base.CreateNewCancellationToken().Token);
            }
            else
            {
                // Reached only when validation fails. The error message is not used here.
                throw new InvalidOperationException("New file name is not valid.");
            }
        }

        protected override bool CheckPromptText(out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(this.PromptText))
            {
                return false;
            }

            var newFileName = this.PromptText;
            try
            {
                // If NewName throws, validation continues with the raw prompt text.
                newFileName = this.NewName;
            }
            catch { }

            if (string.IsNullOrEmpty(newFileName))
            {
                return false;
            }

            // An unchanged name is rejected without a message. The comparison is case-sensitive,
            // so a case-only change passes.
            if (newFileName == _oldFileName)
            {
                return false;
            }

            // The existence check runs only for names MSCloud accepts.
            if (MSCloud.IsValidFileName(newFileName))
            {
                if (_checkExistence(newFileName))
                {
                    errorMessage = LocalizersRegistry.Localize("FileOrFolderAlreadyExistMessage");
                    return false;
                }

                return true;
            }

            errorMessage = LocalizersRegistry.Localize("CloudFileNameNotValidMessage");
            return false;
        }
    }
}
