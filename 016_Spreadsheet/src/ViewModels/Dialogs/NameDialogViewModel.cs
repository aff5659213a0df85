using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The name dialog's model: a new defined name (referring to the selection, to begin with) or one of the workbook's
    /// names to change; its name, what it refers to, its comment and its scope (the workbook, or one sheet). A name must
    /// be valid (checked here, with a notice) before the engine takes it.
    /// </summary>
    public class NameDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>The longest defined name.</summary>
        private const int MaxNameLength = 255;

        private static readonly Regex NameCharacters = new Regex(@"^[\p{L}_\\][\p{L}\p{N}_.\\?]*$");

        // A1-style references (one to three letters, then a row) and R1C1-style ones (R, C, R2, C3, R2C3...).
        private static readonly Regex CellReference = new Regex(@"^([A-Za-z]{1,3}\d+|[Rr]\d*([Cc]\d*)?|[Cc]\d*)$");

        private readonly NameData original;
        private List<string> scopes;

        /// <summary>A new name, referring to the selection.</summary>
        public NameDialogViewModel()
        {
            RefersTo = "=" + ExcelLib.ActiveRange.AbsoluteFullAddress;
        }

        /// <summary>One of the workbook's names, to change.</summary>
        public NameDialogViewModel(NameData name)
        {
            original = name;
            Name = name.Name;
            RefersTo = name.RefersTo;
            Comment = name.Comment;
            ScopeIndex = name.Scope + 1;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public string RefersTo { get; set; }

        public string Comment { get; set; }

        /// <summary>The scopes that a name takes: the workbook, then each sheet.</summary>
        public List<string> Scopes => scopes ??= new[] { OfficeStrings.Workbook }.Concat(ViewModelsFactory.SheetsViewModel.AllSheetNames).ToList();

        /// <summary>The chosen scope's position in Scopes (0: the workbook).</summary>
        public int ScopeIndex { get; set; }

        /// <summary>
        /// A defined name begins with a letter, an underscore or a backslash, goes on with letters, digits, underscores,
        /// periods and backslashes, is at most 255 characters long, and is not a cell reference (A1 or R1C1).
        /// </summary>
        public static bool IsValidName(string name) =>
            !string.IsNullOrEmpty(name) && name.Length <= MaxNameLength && NameCharacters.IsMatch(name) && !CellReference.IsMatch(name);

        /// <summary>The notice that an invalid name gives; null when the name is valid.</summary>
        public string NameError => IsValidName(Name) ? null : OfficeStrings.AlertMsg_InvalidName;

        /// <summary>
        /// Adds the name, or changes the one edited; an invalid name gives its notice and nothing changes. False when
        /// nothing changed (the engine refuses a name that is taken in its scope).
        /// </summary>
        internal bool Apply()
        {
            if (NameError != null)
            {
                GaldeTix.Show(Application.Current?.MainWindow, NameError, InternationalStrings.SheetsApplicationName, GaldeTixButton.OK, GaldeTixImage.Error);
                return false;
            }
            return original == null
                ? ExcelLib.AddName(Name, RefersTo, Comment ?? string.Empty, ScopeIndex - 1)
                : ExcelLib.ModifyName(original.Name, original.Scope, Name, RefersTo, Comment ?? string.Empty, ScopeIndex - 1);
        }
    }
}
