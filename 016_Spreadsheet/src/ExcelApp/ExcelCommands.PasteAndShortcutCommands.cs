/*
 * Declares a set of static RoutedCommand properties for the partial ExcelCommands class, which
 * derives from OfficeCommandsBase. No property here keeps its command in a field of its own; each
 * getter passes no arguments to an inherited helper and returns its result. Most properties call
 * EnsureCommand, but RepeatRedo and EvaluateFormula call EnsureManualCommand. Because the
 * properties are static, they can be read without an ExcelCommands instance, for example from XAML
 * with x:Static or from code-behind bindings.
 */
using MiraLor.ResourceManagement;
using System.Windows.Input;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        /// <summary>
        /// The getter has no side effect of its own beyond the EnsureCommand call. Whether repeated
        /// reads return one shared RoutedCommand instance is decided by that helper, so any code
        /// that compares command identity depends on its behaviour.
        /// </summary>
        public static RoutedCommand CurrentTimeFormulaBox
        {
            get { return EnsureCommand(); }
        }

        /// <summary>
        /// Like every property in this file, this one has the same one-line getter and differs from
        /// its neighbours only in its name. Anything that sets one command apart from another is
        /// not found in this getter.
        /// </summary>
        public static RoutedCommand CopyValueFromCellAboveInActiveCell
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand NumberFormatWTwoPlaces
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand ApplyDefaultTimeFormat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand DateFormatDDMMYYYY
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand ApplyDefaultCurrencyFormat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand ApplyDefaultPercentageFormat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand ApplyDefaultScientificFormat
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand ApplyGeneralFormat
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand SelectionEnclosedByEmptyCells
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand CopyFormulaFromCellAboveInActiveCell
        {
            get { return EnsureCommand(); }
        }

        /// <summary>
        /// RepeatRedo is one of only two properties in this file that go through
        /// EnsureManualCommand instead of EnsureCommand. Switching it to EnsureCommand would change
        /// which inherited path builds and returns its command.
        /// </summary>
        public static RoutedCommand RepeatRedo
        {
            get { return EnsureManualCommand(); }
        }

        /// <summary>
        /// PasteUseThemeFormatting through PasteSpecialOptions form a run of paste-related
        /// properties with identical getters. None of them carries any paste logic here; the work
        /// they trigger is wired up wherever these commands are handled.
        /// </summary>
        public static RoutedCommand PasteUseThemeFormatting
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand PasteUseDestinationFormatting
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand PasteKeepSourceFormatting
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand PastePicture
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand PasteKeepTextOnly
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand PasteSpecialOptions
        {
            get { return EnsureCommand(); }
        }

        /// <summary>
        /// LiveLibLog, DevFileStats and TestingButtonTrigger use the same EnsureCommand getter as
        /// everything else. Nothing in this file limits when or by whom they can be read.
        /// </summary>
        public static RoutedCommand LiveLibLog
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand DevFileStats
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand TestingButtonTrigger
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand OpenInExcel
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand TestReopen
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand RestoreInNewWindow
        {
            get { return EnsureCommand(); }
        }
        /// <summary>
        /// PasteDOCXformat through PasteSVGformat keep the same pattern, one property per name,
        /// with no per-format branching in this file. Adding another format here only needs another
        /// property with the same getter.
        /// </summary>
        public static RoutedCommand PasteDOCXformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteRTFformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteTEXTformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteHTMLformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PastePNGformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteJPGformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteGIFformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteBMPformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteEMFformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteEMF2PNGformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand PasteSVGformat
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand FindNextShortcut
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand CycleFormulaRelAbsValues
        {
            get { return EnsureCommand(); }
        }
        /// <summary>
        /// EvaluateFormula is the second and last property here that uses EnsureManualCommand,
        /// matching RepeatRedo. When you edit or copy either property, keep that helper choice.
        /// </summary>
        public static RoutedCommand EvaluateFormula
        {
            get { return EnsureManualCommand(); }
        }
        public static RoutedCommand InsertAutoSumFunction
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand OpenDropDown
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand MacroWindow
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand UndoWindow
        {
            get { return EnsureCommand(); }
        }
        public static RoutedCommand DeveloperRestore
        {
            get { return EnsureCommand(); }
        }

        /// <summary>
        /// SelectCells, FormulaDeps, HTMLPasteBar and FBToggleExpandCommand share the standard
        /// EnsureCommand getter. Their names stand as written and are not interpreted here.
        /// </summary>
        public static RoutedCommand SelectCells
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand FormulaDeps
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand HTMLPasteBar
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand FBToggleExpandCommand
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand DeleteCellsShortcut
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand InsertCellsShortcut
        {
            get { return EnsureCommand(); }
        }

        /// <summary>
        /// AddComment is followed by an extra blank line before DropDown, but this affects layout
        /// only. Both properties behave the same way.
        /// </summary>
        public static RoutedCommand AddComment
        {
            get { return EnsureCommand(); }
        }


        public static RoutedCommand DropDown
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand ConvertSelectionToNumber
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand IgnoreSelectionErrors
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand EditInFormulaBar
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand ErrorCheckingOptions
        {
            get { return EnsureCommand(); }
        }

        public static RoutedCommand OpenErrorCheckSmartTag
        {
            get { return EnsureCommand(); }
        }

        /// <summary>
        /// DataIssues is the final property in this file and follows the same EnsureCommand pattern
        /// as the properties around it.
        /// </summary>
        public static RoutedCommand DataIssues
        {
            get { return EnsureCommand(); }
        }

    }
}
