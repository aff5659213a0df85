/*
 * Keeps a list of Bookmark wrappers for the main document and refreshes it whenever the document's
 * bookmark manager reports a change. The manager is created in the constructor with a listener
 * that calls back into OnBookmarksChanged. The rebuild is then queued on the UI dispatcher.
 * Separately, the manager's active editing presentation follows the document view model's
 * ActiveEditingViewModel. Changes are applied at once only while the bookmarks sidebar is not
 * expanded. Otherwise they wait until the sidebar becomes invisible.
 */
using quarefen.wordbe;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WordApp
{
    using MiraLor;

    public class BookmarksViewModel : MiraLor.ViewModelBase
    {
        private List<Bookmark> _bookmarks;

        private WordDocumentViewModel _documentVM;
        private readonly WordDocumentBookmarkChangeListener _listener;

        /// <summary>
        /// Looked up by key in EldaNix.Current.Resources on every access. It is null if the key is
        /// missing or the resource is not a SideBarBase.
        /// </summary>
        private SideBarBase BookmarksSideBar
        {
            get
            {
                return EldaNix.Current.Resources["BookamarksAndHeadingsSideBar"] as SideBarBase;
            }
        }

        private bool IsBookmarksSideBarOpen
        {
            get
            {
                // A missing sidebar counts as closed, so updates are then applied immediately.
                return BookmarksSideBar?.IsExpanded == true;
            }
        }

        public List<Bookmark> Bookmarks
        {
            get
            {
                return _bookmarks;
            }
            set
            {
                // Compares references. OnBookmarksChanged always builds a new list, so every
                // refresh raises a notification, even when the contents are the same.
                if (_bookmarks != value)
                {
                    _bookmarks = value;
                    NotifyPropertyChanged(nameof(Bookmarks));
                }
            }
        }

        public WBEBookmarkManager BookmarkManager { get; private set; }

        public BookmarksViewModel(WordDocumentViewModel documentVM)
        {
            _documentVM = documentVM;
            _listener = new WordDocumentBookmarkChangeListener(this);
            // The listener must exist before the manager because it is handed over at creation.
            BookmarkManager = _documentVM.MainWordDocument.createBookmarkManager(_listener);

            documentVM.PropertyChanged += WordDocumentViewModel_PropertyChanged;
            // The visibility handler is attached only if the sidebar resource exists when this
            // constructor runs. If it is absent, hiding the sidebar later never triggers
            // UpdateActiveView.
            var sidebar = BookmarksSideBar;
            if (sidebar != null)
            {
                sidebar.IsVisibleChanged -= BookmarksSideBar_VisibilityChanged;
                sidebar.IsVisibleChanged += BookmarksSideBar_VisibilityChanged;
            }
        }

        private void WordDocumentViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_documentVM.ActiveEditingViewModel))
            {
                // While the sidebar is expanded the switch is skipped.
                // BookmarksSideBar_VisibilityChanged applies it once the sidebar is hidden.
                if (!IsBookmarksSideBarOpen)
                {
                    UpdateActiveView();
                }
            }
        }

        private void BookmarksSideBar_VisibilityChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                UpdateActiveView();
            }
        }


        public void OnBookmarksChanged()
        {
            // Queued at Background priority, so the rebuild runs on the UI thread after input and
            // rendering work that is already pending.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                () =>
                {
                    if (_documentVM?.MainWordDocument != null)
                    {
                        using (var bookmarkList = _documentVM.MainWordDocument.getBookmarks())
                        {
                            // ToList materialises the wrappers before the using block disposes
                            // bookmarkList, because Select alone would be evaluated lazily after
                            // disposal.
                            Bookmarks = bookmarkList.Select(book => new Bookmark(book)).ToList();                           
                        }
                    }
                }));
        }

        public void UpdateActiveView()
        {
            // If any link in the view model chain is null, null is passed as the presentation.
            // Nothing happens only when BookmarkManager itself is null.
            BookmarkManager?.setActiveEditingPresentation(_documentVM?.ActiveEditingViewModel?.Model);
        }
    }
}
