/*
 * Hosts the file menu: the constructor builds a view model from the current two-letter language
 * code, an about view model and a user data loader, binds it as DataContext and relays its
 * ItemOpened event through this control's own ItemOpened. SelectFileMenu and
 * SetSelectedItemKeyboardFocus let the owning window drive selection and focus.
 */
using System;
using System.Windows.Controls;
using MiraLor;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using PDFCommon.Settings;
using PDFCommon.ViewModels.FileMenu;

namespace Pdf.Views.FileMenu
{
    public partial class FileMenuView : UserControl
    {
        #region definition
        public FileMenuView()
        {
            _fileMenuWindowViewModel = CreateViewModel();

            // Set before InitializeComponent so bindings created from the markup already see this
            // view model.
            DataContext = _fileMenuWindowViewModel;
            _fileMenuWindowViewModel.ItemOpened += OnItemOpened;

            InitializeComponent();
        }

        FileMenuViewModel CreateViewModel()
        {
            string langCode = TwoLetterLanguageProvider.Instance.Code;
            FileMenuAboutViewModel aboutVM = new FileMenuAboutViewModel(new PdfWhatIsNew());
            BrivoViaUserDataLoader accountName = new BrivoViaUserDataLoader();

            return new FileMenuViewModel(langCode, aboutVM, accountName);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Per instance, so SelectFileMenu acts on the view model this view is bound to.
        /// </summary>
        private FileMenuWindowViewModel _fileMenuWindowViewModel;  

        #endregion


        #region Methods
        public void SelectFileMenu(StartFileMenuItems? selectedMenu)
        {
            if (_fileMenuWindowViewModel != null)
            {
                // A null value is passed through as-is.
                _fileMenuWindowViewModel.SelectedMenu = selectedMenu;
            }
        }

        #endregion

        #region Events

        public event EventHandler ItemOpened;

        private void OnItemOpened(object sender, EventArgs e)
        {
            if (ItemOpened != null)
            {
                // The original sender, the view model, is forwarded rather than this view.
                ItemOpened(sender, e);
            }
        }

        public void SetSelectedItemKeyboardFocus()
        {
            FileMenuWindow.SetSelectedItemKeyboardFocus();
        }
        #endregion
    }
}
