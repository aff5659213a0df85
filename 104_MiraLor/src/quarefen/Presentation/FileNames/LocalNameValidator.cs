using System;
using System.IO;
using System.Linq;
using MiraLor.Controls.Dialogs.ViewModels;

namespace QuareFen.Presentation.FileNames
{
    /// <summary>
    /// Checks a file or folder name typed by the user against Windows' naming rules and, when a
    /// directory is given, against the files and folders already in it. The extension, when given,
    /// is added to the name before both checks.
    /// </summary>
    public class LocalNameValidator : INameValidation
    {
        private static readonly string[] ReservedNames =
        {
            "CON", "PRN", "AUX", "NUL",
            "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9",
            "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9",
        };

        /// <summary>
        /// The characters Windows refuses in a file name (control characters aside), whatever the
        /// system the code runs on.
        /// </summary>
        private static readonly char[] InvalidChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

        private readonly string rootDirectory;
        private readonly string extension;

        public LocalNameValidator()
            : this(null)
        {
        }

        public LocalNameValidator(string rootDirectory, string extension = null)
        {
            this.rootDirectory = rootDirectory;
            this.extension = extension ?? string.Empty;
        }

        public bool IsLegal(string newName)
        {
            return IsLegalName(newName + extension);
        }

        public bool Exist(string newName)
        {
            if (string.IsNullOrEmpty(rootDirectory))
            {
                return false;
            }

            string path = Path.Combine(rootDirectory, newName + extension);
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// A name is legal when it is not blank, holds no character Windows refuses in a file name,
        /// does not end with a dot or a space (Windows drops those) and is no reserved device name
        /// (with or without an extension, e.g. "CON" or "con.txt").
        /// </summary>
        internal static bool IsLegalName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(InvalidChars) >= 0 || name.Any(char.IsControl))
            {
                return false;
            }

            if (name.EndsWith(".", StringComparison.Ordinal) || name.EndsWith(" ", StringComparison.Ordinal))
            {
                return false;
            }

            string stem = name.Split('.')[0].TrimEnd();
            return !ReservedNames.Contains(stem, StringComparer.OrdinalIgnoreCase);
        }
    }
}
