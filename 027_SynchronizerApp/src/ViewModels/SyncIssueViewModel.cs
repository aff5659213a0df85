/*
 * Holds one row of the sync-issues list. Name, location, error text and key are fixed at
 * construction. Size, icon, creation time and the upgrade action are filled in afterwards and
 * raise change notifications through BindableBase.SetProperty, so a bound view refreshes.
 */
using Prism.Mvvm;
using System;
using System.Windows.Media;

namespace SynchronizerApp.ViewModels
{
    public class SyncIssueViewModel : BindableBase
    {
        private ImageSource fileIcon;
        private DateTime? created;
        private long? size;
        private bool hasAvailableAction;
        private string actionText;

        public SyncIssueViewModel(string name, string location, string error, string key, DateTime? created)
        {
            Name = name;
            Location = location;
            Error = error;
            Key = key;
            Created = created;
        }

        public string Name { get; }

        public string Location { get; }

        public string Error { get; }

        public string Key { get; }

        public long? Size
        {
            get => size;
            set => SetProperty(ref size, value);
        }

        public ImageSource FileIcon
        {
            get => fileIcon;
            set => SetProperty(ref fileIcon, value);
        }

        public DateTime? Created
        {
            get => created;
            set => SetProperty(ref created, value);
        }

        public bool HasAvailableAction
        { 
            get => hasAvailableAction; 
            set => SetProperty(ref hasAvailableAction, value); 
        }
        public string ActionText
        { 
            get => actionText;
            set => SetProperty(ref actionText, value); 
        }
        /// <summary>
        /// Unlike the properties above, it raises no change notification; the shown code reads it
        /// only in the issues view model's action handler.
        /// </summary>
        public SyncIssueActionReason ActionReason { get; set; }
    }
}
