using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.Controls.Dialogs.ViewModels;

namespace QuareFen.Presentation.FileNames
{
    /// <summary>
    /// Checks a name typed for a drive file or folder: the naming rules are those of local files
    /// (drive files are synced to disk), and a name clashes with the names already beside it
    /// whatever their case. The extension, when given, is added to the name before both checks.
    /// </summary>
    public class CloudNameValidator : INameValidation
    {
        private readonly HashSet<string> existingNames;
        private readonly string extension;

        public CloudNameValidator(IEnumerable<string> existingNames, string extension = null)
        {
            this.existingNames = new HashSet<string>(existingNames ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            this.extension = extension ?? string.Empty;
        }

        public bool IsLegal(string newName)
        {
            return LocalNameValidator.IsLegalName(newName + extension);
        }

        public bool Exist(string newName)
        {
            return existingNames.Contains(newName + extension);
        }
    }
}
