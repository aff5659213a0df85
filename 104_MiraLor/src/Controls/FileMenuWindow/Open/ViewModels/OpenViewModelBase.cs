/*
 * Hosts the two Open tabs, My files and Shared with me, and routes refreshes to the one shown.
 * Both child view models are created by the factory at construction, and My files is selected
 * first. Changing SelectedTab swaps SelectedViewModel and refreshes the newly selected child.
 */
using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels
{
    public class OpenViewModelBase : BindableBase
    {
        protected IRefreshable sharedWithMeViewModel;
        protected IRefreshable myFilesViewModel;

        private const int MyFilesTab = 0;
        private const int SharedWithMeTab = 1;
        private int selectedTab;
        
        public OpenViewModelBase(
            IOpenFilesViewModelsFactory factory,
            string root)
        {
            myFilesViewModel = factory.CreateMyFilesViewModel(root);
            sharedWithMeViewModel = factory.CreateSharedWithMeFilesViewModel();
            // No refresh runs here. selectedTab starts at 0, which matches MyFilesTab.
            SelectedViewModel = myFilesViewModel;
        }

        public IRefreshable SelectedViewModel { get; protected set; }

        public int SelectedTab
        {
            get
            {
                return selectedTab;
            }
            set
            {
                // Setting the current tab again does nothing, so it triggers no refresh.
                if (selectedTab != value)
                {
                    selectedTab = value;

                    switch (selectedTab)
                    {
                        case MyFilesTab:
                            SelectedViewModel = myFilesViewModel;
                            myFilesViewModel.Refresh();
                            break;
                        case SharedWithMeTab:
                            SelectedViewModel = sharedWithMeViewModel;
                            sharedWithMeViewModel.Refresh();
                            break;
                        // An unknown index is stored but keeps the previous SelectedViewModel, and
                        // a change is still announced.
                        default:
                            break;
                    }

                    // Only SelectedViewModel is announced here; SelectedTab raises no notification
                    // of its own.
                    RaisePropertyChanged(nameof(SelectedViewModel));
                }
            }
        }

        public virtual void Refresh()
        {
            SelectedViewModel.Refresh();
        }
    }
}
