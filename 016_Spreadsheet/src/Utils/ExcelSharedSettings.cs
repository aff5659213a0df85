using System.ComponentModel;
using CommonServiceLocator;
using Spreadsheet.EventSources;
using Spreadsheet.Services;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// The spreadsheet's settings that its windows share, kept by the settings service: a change is announced to every
    /// listener of GlobalControlEvents.SharedSettingsChanged under the setting's name.
    /// </summary>
    public static class ExcelSharedSettings
    {
        private static IExcelSettingsService Settings => ServiceLocator.Current.GetInstance<IExcelSettingsService>();

        public static CanInsertPasteCellsSetting InsertPasteSettings
        {
            get => Settings.InsertPasteSettings;
            set
            {
                Settings.InsertPasteSettings = value;
                GlobalControlEvents.OnSharedSettingsChanged(null, new PropertyChangedEventArgs(nameof(InsertPasteSettings)));
            }
        }

        /// <summary>Whether the in-cell editor completes what is typed from the column's other values (on until the user turns it off).</summary>
        public static AutoCompleteSettings AutoComplete
        {
            get => Settings.AutoComplete ?? new AutoCompleteSettings { AutoComplete = true };
            set
            {
                Settings.AutoComplete = value;
                GlobalControlEvents.OnSharedSettingsChanged(null, new PropertyChangedEventArgs(nameof(AutoComplete)));
            }
        }

        public static ErrorCheckingSettings ErrorChecking
        {
            get => Settings.ErrorChecking ?? new ErrorCheckingSettings();
            set
            {
                Settings.ErrorChecking = value;
                GlobalControlEvents.OnSharedSettingsChanged(null, new PropertyChangedEventArgs(nameof(ErrorChecking)));
            }
        }
    }
}
