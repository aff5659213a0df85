/*
 * One choice in the print-range list, holding a fixed value, a title and optional subtitles keyed
 * by state. The subtitle shown starts as the main one when any subtitles are given and can be
 * switched with SetActiveSubTitle. IsEnabled notifies bindings when it changes.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Logging;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// Setup for WP print type (specific pages, current pages, etc.)
    /// </summary>
    public class PrintWhatItemViewModel : ViewModelBase
    {
        private bool isEnabled = true;

        public PrintWhatItemViewModel( PrintWhatEnum val, string localizedItemTitle, Dictionary<SelectedSubTitleState, string> localizedItemSubTitles)
        {
            Value = val;
            ItemTitle = localizedItemTitle;
            SubTitles = localizedItemSubTitles;

            // A non-empty dictionary must contain MainSubTitle, or the indexer throws
            // KeyNotFoundException; a null or empty dictionary leaves ItemSubTitle null.
            if (SubTitles != null && SubTitles.Count > 0)
                ItemSubTitle = SubTitles[SelectedSubTitleState.MainSubTitle];
        }

        public PrintWhatEnum Value { get; }

        public string ItemTitle { get; private set; }

        public string ItemSubTitle { get; set; }

        public bool IsEnabled
        {
            get => isEnabled;

            set => SetProperty(ref isEnabled, value);
        }

        public Dictionary<SelectedSubTitleState, string> SubTitles { get; private set; } = null;

        public void SetActiveSubTitle(SelectedSubTitleState selectedSubTitleState)
        {
            // A state that has no subtitle leaves the current subtitle and raises no notification.
            if (SubTitles != null && SubTitles.ContainsKey(selectedSubTitleState))
            {
                ItemSubTitle = SubTitles[selectedSubTitleState];
                NotifyPropertyChanged("ItemSubTitle");
            }
        }
    }
}
