/*
 * Wraps one PST folder as a tickable tree node, writes its tick state into the folder's Import
 * flag and cascades each change to every descendant.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    public class PstImportFolderViewModel : BindableBase, IChildrenTreeViewModel<PstImportFolderViewModel>
    {
        /// <summary>
        /// Starts ticked, but the folder's Import flag is written only when the value later
        /// changes.
        /// </summary>
        private bool isChecked = true;

        public List<PstImportFolderViewModel> Children { get; set; } = new List<PstImportFolderViewModel>();

        public PstImportFolderViewModel(IPstImportFolder importFolder)
        {
            this.PstImportFolder = importFolder;
        }

        public IPstImportFolder PstImportFolder { get; }

        public string Name => this.PstImportFolder.DisplayName;

        public bool IsChecked
        {
            get => this.isChecked;
            set
            {
                // SetProperty returns false for an unchanged value, which stops the cascade
                // wherever a subtree already holds the value.
                if (this.SetProperty(ref this.isChecked, value))
                {
                    this.PstImportFolder.Import = this.isChecked;
                    this.SetIsCheckedOnAllChildrenRecursive(this.isChecked);
                }
            }
        }

        IEnumerable<PstImportFolderViewModel> IChildrenTreeViewModel<PstImportFolderViewModel>.Children => this.Children;

        private void SetIsCheckedOnAllChildrenRecursive(bool isChecked)
        {
            foreach (PstImportFolderViewModel child in this.Children)
            {
                child.IsChecked = isChecked;
                child.SetIsCheckedOnAllChildrenRecursive(isChecked);
            }
        }

        /// <summary>
        /// Checks this node first, then stops at the first ticked descendant it finds.
        /// </summary>
        public bool HasCheckedChildrenRecursive()
        {
            bool result = this.IsChecked;

            if (!result)
            {
                foreach (PstImportFolderViewModel child in this.Children)
                {
                    result |= child.HasCheckedChildrenRecursive();

                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }
    }
}
