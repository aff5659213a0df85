/*
 * Holds the display data for one data validation entry in the side bar, plus its preview entries,
 * and lets the view delete or edit it. The entry does no work itself: both commands hand the entry
 * back to its parent side bar view model, which does the delete or edit. DVPreviewEntry holds one
 * preview line with its own text and brushes.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.ViewModels.SideBars
{
    public class DVUIItem
    {
        internal ExcelLibInterop.DataValidationUIOptions Item { get; set; }

        internal DataValidationsSideBarViewModel Parent { get; set; }

        public string Title { get; set; }
        public string Details { get; set; }
        public bool HasDetails => !string.IsNullOrEmpty(Details);
        public bool HasPreviewEntries => PreviewEntries.Count > 0;
        public string Address { get; set; }
        internal string SelectionAddress { get; set; }
        
        /// <summary>
        /// Starts as an empty list, so HasPreviewEntries is false until entries are added.
        /// </summary>
        public List<DVPreviewEntry> PreviewEntries { get; set; } = new List<DVPreviewEntry>();
        
        public ICommand DeleteCommand
        {
            // Each read builds a new command, so bindings may hold different instances that all
            // act on this entry.
            get
            {
                return new MiraLor.DelegateCommand((obj) =>
                {
                    // With no parent set, running the command does nothing.
                    Parent?.Delete(this);
                });
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return new MiraLor.DelegateCommand((obj) =>
                {
                    // Same delegation as delete; the extra arguments are passed as fixed values
                    // for an edit started from the list.
                    Parent?.Edit(this, null, false, DVAddType.None);
                });
            }
        }
    }
    
    public class DVPreviewEntry
    {
        public string Text { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        /// <summary>
        /// Set to true only when Foreground should be applied.
        /// </summary>
        public bool HasForeground { get; set; } = false;
    }
}
