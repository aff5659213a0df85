/*
 * Exposes one entry of a combine-files page list as a bindable object, holding the current range
 * (FirstPage, PagesCount) and the range it can grow back to (ExpandableFirstPage,
 * ExpandablePagesCount). Each setter raises change events for the derived CanExpand and
 * CanCollapse flags that depend on it, so bound expand and collapse controls refresh without extra
 * calls. Document, Page and Details are plain data for display.
 */
using Prism.Mvvm;

namespace PDFCommon.ViewModels
{
    public class CombineFilesPageRange : BindableBase
    {
        public PDF.Document Document { get; set; }
        private string details;
        private int pagesCount;
        private int expandablePagesCount;
        private int firstPage;
        private int expandableFirstPage;
        public int ExpandableFirstPage
        {
            get
            {
                return this.expandableFirstPage;
            }

            set
            {
                // The expandable range feeds both flags, so a change to either bound re-raises
                // both.
                SetProperty(ref this.expandableFirstPage, value);

                this.RaisePropertyChanged(nameof(this.CanExpand));
                this.RaisePropertyChanged(nameof(this.CanCollapse));
            }
        }
        public int FirstPage
        {
            get
            {
                return this.firstPage;
            }

            set
            {
                // CanExpand ignores FirstPage, so only CanCollapse is re-raised here.
                SetProperty(ref this.firstPage, value);

                this.RaisePropertyChanged(nameof(this.CanCollapse));
            }
        }
        public int ExpandablePagesCount
        {
            get
            {
                return this.expandablePagesCount;
            }

            set
            {
                SetProperty(ref this.expandablePagesCount, value);

                this.RaisePropertyChanged(nameof(this.CanExpand));
                this.RaisePropertyChanged(nameof(this.CanCollapse));
            }
        }
        public int PagesCount
        {
            get
            {
                return this.pagesCount;
            }

            set
            {
                SetProperty(ref this.pagesCount, value);

                this.RaisePropertyChanged(nameof(this.CanExpand));
                this.RaisePropertyChanged(nameof(this.CanCollapse));
            }
        }
        public PDF.Page Page { get; set; }
        public string Details
        {
            get
            {
                return this.details;
            }

            set
            {
                SetProperty(ref this.details, value);
            }
        }

        public bool CanExpand
        {
            get
            {
                // For example, PagesCount 2 gives true, and a single-page entry gives false.
                return PagesCount > 1;
            }
        }

        public bool CanCollapse
        {
            get
            {
                // For example, pagesCount 1, ExpandablePagesCount 5, firstPage 3 and
                // expandableFirstPage 3 give true. firstPage 4 gives false, since the single page
                // must sit at the start of its expandable range.
                return pagesCount == 1 &&
                        ExpandablePagesCount > 1 &&
                        firstPage == expandableFirstPage;
            }
        }
    }
}
