using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Google.Apis.Customsearch.v1;
using Google.Apis.Customsearch.v1.Data;
using Google.Apis.Services;
using QuareFen.Logging;
using MiraLor;
using System.Threading.Tasks;
using System.Net;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace OnlineImageSearch
{
    /// <summary>
    /// Handles "use case" logic and connections between modules of the application.
    /// This is the central piece of the whole application.
    /// </summary>
    internal class ImageSearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Logging tag of this class
        /// </summary>
        private const string TAG = "OnlineGallery";

        /// <summary>
        /// API_KEY of the Google Custom Search engine. Grants access to the Custom Search.
        /// A Google account is necessary to grant this API_KEY and also to monitor query usage
        /// This API_KEY can be granted from https://console.developers.google.com/apis/credentials
        /// </summary>
        private const string API_KEY = "YOUR_GOOGLE_API_KEY";

        /// <summary>
        /// CX of the Google Custom Search engine. This is the "search engine ID".
        /// This is the identification number of the currently active search engine.
        /// Write access to the search engine is granted with the account.
        /// </summary>
        private const string CX = "YOUR_SEARCH_ENGINE_ID";

        /// <summary>
        /// Limits the number of search results for a query.
        /// </summary>
        private const int RESULTS_LIMIT = 50;

        /// <summary>
        /// Search engine limitation for the number of results showed
        /// on one page of results. This is limited by the Google
        /// Custom Search engine.
        /// </summary>
        private const int RESULTS_PER_PAGE = 10;

        /// <summary>
        /// Limits the total number of pixels accepted for a picture. This
        /// limits mositly more resource intensive (and memory using) pictures.
        /// </summary>
        private const int PIXEL_COUNT_LIMIT = 10000000;

        /// <summary>
        /// The generic returned MIME type of an image. Image results with this
        /// MIME type need to filtered out of the results and not accepted.
        /// </summary>
        private const string EMPTY_MIME = "image/";

        /// <summary>
        /// Flags if the filters are currently being cleared
        /// </summary>
        private bool IsClearing;

        /// <summary>
        /// Flags if a connection is available, necessary to perform the search requests
        /// </summary>
        public bool HasNoInternet { get; private set; } = !CheckForInternetConnection();

        /// <summary>
        /// Contains all the filtering parameters for the image search
        /// </summary>
        public ImageSizeViewModel ImageSizeViewModel { get; set; } = new ImageSizeViewModel();
        public ImageColorViewModel ImageColorViewModel { get; set; } = new ImageColorViewModel();
        public ImageRightsViewModel ImageRightsViewModel { get; set; } = new ImageRightsViewModel();
        public ImageTimeViewModel ImageTimeViewModel { get; set; } = new ImageTimeViewModel();

        /// <summary>
        /// Contains the image results of the current search
        /// </summary>
        public ObservableCollection<ImageDataViewModel> SearchResults { get; set; } = new ObservableCollection<ImageDataViewModel>();

        /// <summary>
        /// Stores the accepted image uris of the current search.
        /// Used for filtering out search results that already have a thumbnail showed.
        /// </summary>
        private HashSet<string> AcceptedUris = new HashSet<string>();

        /// <summary>
        /// The acceptable MIME types of the search results
        /// </summary>
        internal string[] AcceptedMIMEs { get; set; } = new string[0];

        /// <summary>
        /// Repeats the search whenever one of the filters changes
        /// </summary>
        public ImageSearchViewModel()
        {
            // Any filter change updates the clear button's state and reruns the search. While a
            // search or a clear is running, CanExecute is false, so the change is dropped, not
            // queued.
            PropertyChangedEventHandler filterChanged = (sender, e) =>
            {
                NotifyPropertyChanged(nameof(CanClearFilters));
                if (SearchPicturesCmd.CanExecute(null))
                    SearchPicturesCmd.Execute(null);
            };
            ImageSizeViewModel.PropertyChanged += filterChanged;
            ImageColorViewModel.PropertyChanged += filterChanged;
            ImageRightsViewModel.PropertyChanged += filterChanged;
            ImageTimeViewModel.PropertyChanged += filterChanged;
        }

        /// <summary>
        /// Clears the available filters
        /// </summary>
        public ICommand ClearFiltersCmd
        {
            get
            {
                return new DelegateCommand(value =>
                {
                    // Resetting four filters raises four change events. IsClearing blocks those
                    // reruns, so only the single search below runs.
                    IsClearing = true;
                    ImageSizeViewModel.ImgSize = null;
                    ImageColorViewModel.ImgColorType = null;
                    ImageRightsViewModel.Rights = OnlineImageSearch.ImageRightsViewModel.ALL_RIGHTS;
                    ImageTimeViewModel.DateRestrict = null;
                    IsClearing = false;
                    
                    if (SearchPicturesCmd.CanExecute(null))
                        SearchPicturesCmd.Execute(null);
                });
            }
        }

        /// <summary>
        /// Handles clear filters button
        /// </summary>
        public bool CanClearFilters
        {
            get
            {
                // Must test the same values ClearFiltersCmd resets to, or the clear button stays
                // enabled after clearing.
                return ImageSizeViewModel.ImgSize != null
                    || ImageColorViewModel.ImgColorType != null
                    || ImageRightsViewModel.Rights != OnlineImageSearch.ImageRightsViewModel.ALL_RIGHTS
                    || ImageTimeViewModel.DateRestrict != null;
            }
        }

        /// <summary>
        /// Sends the search parameters (filters and query string) to the Google custom search engine.
        /// </summary>
        public ICommand SearchPicturesCmd
        {
            get
            {
                return new DelegateCommand(value =>
                {
                    GetRemoteImagesAsync();
                },
                arg => !IsSearching && !IsClearing);
            }
        }

        /// <summary>
        /// Query string of the search
        /// </summary>
        private string searchQuery;
        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                if (SearchQuery != value)
                {
                    searchQuery = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Removes an image from the search page (deactiavte)
        /// </summary>
        internal void Remove(ImageDataViewModel imageDataViewModel)
        {
            SearchResults.Remove(imageDataViewModel);
        }

        /// <summary>
        /// Flags if a search is currently taking placing, used for disable caching of results
        /// </summary>
        private bool isSearching;
        public bool IsSearching
        {
            get { return isSearching; }
            set
            {
                if (IsSearching != value)
                {
                    isSearching = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Flags if the loading progress wheel is visible.
        /// Shows once loading of results has started.
        /// </summary>
        private bool isProgressVisible;
        public bool IsProgressVisible
        {
            get { return isProgressVisible; }
            set
            {
                if (isProgressVisible != value)
                {
                    isProgressVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Flags if the option to do predefined searches is shown
        /// </summary>
        private bool _suggestionsVisible = true;
        public bool SuggestionsVisible
        {
            get { return _suggestionsVisible; }
            set
            {
                if (SuggestionsVisible != value)
                {
                    _suggestionsVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Perform a predefined search with given data
        /// </summary>
        public ICommand PredefinedSearchCmd
        {
            get
            {
                return new DelegateCommand(value =>
                {
                    // The query is replaced only if a search can start, so clicking a suggestion
                    // during a search leaves the query unchanged.
                    if (SearchPicturesCmd.CanExecute(null))
                    {
                        SearchQuery = (string)value;
                        SearchPicturesCmd.Execute(null);
                    }
                });
            }
        }

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);
        /// <summary>
        /// Called only once, to initialise HasNoInternet, so later connectivity changes are not
        /// reflected.
        /// </summary>
        private static bool CheckForInternetConnection()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }

        /// <summary>
        /// Maps the response of the Google search to the view model
        /// </summary>
        private ImageDataViewModel ImageViewModel(Result result)
        {
            // Example Description: "640 × 480 • " followed by the display link. The licence fields
            // come from the rights filter selected when the result is mapped, not from the result
            // itself. The thumbnail falls back to the full image link when the service gives none.
            return new ImageDataViewModel
            {
                Uri = new Uri(result.Link),
                ThumbnailUri = (string.IsNullOrEmpty(result.Image.ThumbnailLink)) ?
                    new Uri(result.Link) : new Uri(result.Image.ThumbnailLink),
                Description = $"{result.Image.Width} × {result.Image.Height} • {result.DisplayLink}",
                ContextLink = result.Image.ContextLink,
                MIME = result.Mime,
                LicenseLink = ImageRightsViewModel.LicenseLink,
                LicenseAbbreviation = ImageRightsViewModel.LicenseAbbreviation,
                Width = (result.Image.Width ?? default(double)),    // Add a numeric value for ordered sorting
                Height = (result.Image.Height ?? default(double)),
            };
        }

        /// <summary>
        /// Executes the search. Shows the connection error message if no 
        /// internet connection is detected.
        /// </summary>
        private async void GetRemoteImagesAsync()
        {
            // Null or empty query: returns before any flag changes or request.
            if (string.IsNullOrEmpty(SearchQuery)) return;

            // Set before the background work starts. This makes SearchPicturesCmd unavailable, so
            // filter changes during a search do not start a second one.
            IsSearching = true;
            IsProgressVisible = true;
            SuggestionsVisible = false;

            // Disable caching of search
            var previousCachePolicy = WebRequest.DefaultCachePolicy;
            WebRequest.DefaultCachePolicy = new System.Net.Cache.RequestCachePolicy(
                System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

            await Task.Run(() =>
            {
                var searchService = new CustomsearchService(new BaseClientService.Initializer() { ApiKey = API_KEY });

                // Define the search request
                var request = searchService.Cse.List(SearchQuery);
                request.Cx = CX;
                request.SearchType = CseResource.ListRequest.SearchTypeEnum.Image;
                request.ImgSize = ImageSizeViewModel.ImgSize;
                request.ImgColorType = ImageColorViewModel.ImgColorType;
                request.DateRestrict = ImageTimeViewModel.DateRestrict;
                request.Rights = ImageRightsViewModel.Rights;
                // Paging: Start goes 1, 11, 21, … in steps of RESULTS_PER_PAGE. Rejected results
                // mean more than five pages may be needed to reach RESULTS_LIMIT.
                request.Start = 1;
                request.Num = RESULTS_PER_PAGE;
                request.Filter = CseResource.ListRequest.FilterEnum.Value1;
                // Every query uses the strictest safe-search level, whatever filters are chosen.
                request.Safe = CseResource.ListRequest.SafeEnum.High;

                // Clear search result
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Items are deactivated before they are cleared, so any view still holding one
                    // sees it as inactive.
                    foreach (var item in SearchResults)
                    {
                        item.Active = false;
                    }
                    SearchResults.Clear();
                });

                try
                {
                    IList<Result> items;
                    do
                    {
                        // Runs synchronously on the worker thread. A page with no Items returns
                        // null, which ends the loop.
                        items = request.Execute().Items;

                        // Hide progress wheel once the data is loaded
                        Application.Current.Dispatcher.Invoke(() => { IsProgressVisible = false; });

                        // Enlist results in local collection
                        if (items != null)
                            for (int index = 0; index < items.Count && SearchResults.Count < RESULTS_LIMIT; index++)
                            {
                                var result = items[index];

                                // Checks run in this order: MIME type, then duplicates within this
                                // search, then pixel count. Only a result that passes all three is
                                // recorded in AcceptedUris.
                                if (!IsMIMEOK(result.Mime)) continue;

                                if (UriAlreadyAccepted(result.Link)) continue;

                                // If the width or height is missing, the product is null and the
                                // image is rejected. Example: 4000 × 3000 = 12,000,000 is
                                // rejected, while 3000 × 3000 = 9,000,000 is accepted.
                                if (!PixelCountOK(result.Image.Height * result.Image.Width)) continue;

                                // Confirm search result and show in view model collection
                                AcceptedUris.Add(result.Link);
                                // Added through the dispatcher because SearchResults is bound to
                                // the UI. The view model itself is built on the worker thread.
                                Application.Current.Dispatcher.Invoke(SearchResults.Add, ImageViewModel(result));
                            }

                        // Adaptation for paginated search
                        request.Start += RESULTS_PER_PAGE;
                    } while (items != null && SearchResults.Count < RESULTS_LIMIT);
                }
                catch (Exception e)
                {
                    // Any failure ends paging. Results already added stay shown, and only the
                    // stack trace is logged.
                    Log.WriteRelease(TAG, e.StackTrace);
                }
            });

            CommandManager.InvalidateRequerySuggested();
            IsSearching = false;
            IsProgressVisible = false;

            // Revert caching a cleanup
            WebRequest.DefaultCachePolicy = previousCachePolicy;
            // Duplicates are tracked only within one search, so the next search starts with an
            // empty set.
            AcceptedUris.Clear();
        }

        /// <summary>
        /// Verifies if the given MIME type of a search result is acceptable
        /// </summary>
        private bool IsMIMEOK(string mime) => mime != EMPTY_MIME && Array.Exists(AcceptedMIMEs, e => e == mime);

        /// <summary>
        /// Verifies if an uri is already found in the results collection
        /// </summary>
        private bool UriAlreadyAccepted(string uri) => AcceptedUris.Contains(uri);

        /// <summary>
        /// Checks if an image exceeds the pixel limit, if the resulting pixel count is null
        /// the image is rejected.
        /// </summary>
        private bool PixelCountOK(int? count) => count.HasValue ? count < PIXEL_COUNT_LIMIT : false;
    }
}
