/*
 * A modal window that lists image search results from its view model, lets the user pick images
 * through a hover overlay, and then downloads the picks to temporary files. ShowGallery is the
 * entry point. It checks a locked-feature dialog result, builds and shows the window, and after an
 * OK downloads each selected item in turn. The item view models carry the hover state (Active) and
 * the selection state (Selected). The insert button and the warning panel follow whether any item
 * is selected, and both reset when the results become empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Logging;
using MiraLor.Utils.Analytics;
using QuareFen.Wpf.Windows;
using MiraLor;
using MiraLor.FileSystemIO;
using MiraLor.LockedFeatures;
using Application = System.Windows.Application;
using FrameworkElement = System.Windows.FrameworkElement;
using HyperlinkRequestNavigateEventArgs = System.Windows.Navigation.RequestNavigateEventArgs;
using Image = System.Windows.Controls.Image;
using Window = System.Windows.Window;

namespace OnlineImageSearch;

public partial class OnlineGallery : TileWindow
{
    private static HttpClient httpClient;
    /// <summary>
    /// Created on first use and kept in a static field, so every gallery instance and every
    /// download shares one client.
    /// </summary>
    private static HttpClient HttpClient => httpClient ??= new HttpClient();

    private OnlineGallery(string[] mimes, bool singleSelectionMode)
    {
        InitializeComponent();
        SingleSelectionMode = singleSelectionMode;
        // DataContext must already be an ImageSearchViewModel when InitializeComponent returns,
        // otherwise ViewModel is null and this line throws.
        ViewModel.AcceptedMIMEs = mimes;
        ViewModel.SearchResults.CollectionChanged += SearchResults_CollectionChanged;
    }

    private void SearchResults_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only the change that leaves the list empty, such as a new search clearing old results,
        // resets the insert button, the warning and the scroll position; other changes are
        // ignored.
        if (ViewModel.SearchResults.Count == 0)
        {
            InsertButton.IsEnabled = false;
            WarningPanel.Visibility = Visibility.Collapsed;
            Scroller.ScrollToTop();
        }
    }

    private static ImageDataViewModel ViewModelFor(object sender)
    {
        // Returns null when the sender is not a FrameworkElement or its DataContext is not an item
        // view model.
        return (sender as FrameworkElement)?.DataContext as ImageDataViewModel;
    }

    private void Image_MouseEnter(object sender, MouseEventArgs e)
    {
        if (sender is FrameworkElement image)
        {
            // One shared overlay is re-bound to the hovered item and moved over its image, so the
            // overlay's DataContext is always the item it covers.
            ImageDecorator.DataContext = image.DataContext;
            ImageDecorator.Decorate(ImagesContainer, image);
            // Clearing every other Active flag first keeps at most one item active.
            foreach (var img in ActiveImages)
            {
                img.Active = false;
            }
            ViewModelFor(sender).Active = true;
        }
    }

    private void ImageDecorator_MouseLeave(object sender, MouseEventArgs e)
    {
        ViewModelFor(sender).Active = false;
    }

    private void ImageDecorator_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var vm = ViewModelFor(sender);
        if (SingleSelectionMode)
        {
            foreach (var img in SelectedImages)
            {
                if (img != vm)
                {
                    img.Selected = false;
                }
            }
        }
        // In single selection mode the others were cleared above, so at most one item stays
        // selected. Example: with A selected, clicking B leaves only B; clicking B again leaves
        // none.
        vm.Selected = !vm.Selected;
        var showWarning = SelectedImages.Any();
        InsertButton.IsEnabled = showWarning;
        WarningPanel.Visibility = showWarning ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Deferred query, re-evaluated over the current results each time it is enumerated.
    /// </summary>
    private IEnumerable<ImageDataViewModel> SelectedImages => ViewModel.SearchResults.Where(img => img.Selected);

    private IEnumerable<ImageDataViewModel> ActiveImages => ViewModel.SearchResults.Where(img => img.Active);

    public void ClearFiltersHyperlink_RequestNavigate(object sender, HyperlinkRequestNavigateEventArgs e)
    {
        ViewModel.ClearFiltersCmd.Execute(null);
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult to true makes ShowDialog return true, which is what triggers the
        // downloads in ShowGallery.
        DialogResult = true;
        Close();
    }

    private ImageSearchViewModel ViewModel => DataContext as ImageSearchViewModel;

    private bool SingleSelectionMode
    {
        get;
        set;
    }

    /// <summary>
    /// The caller owns the returned list. It is empty when the locked-feature dialog was shown and
    /// not continued, or when the window was not closed through OK.
    /// </summary>
    public static DisposableList<ImageResult> ShowGallery(string[] mimes, IFileSystem fileSystem, bool singleSelectionMode = false, Window owner = null)
    {
        var selectedImages = new DisposableList<ImageResult>();

        LockedFeatureDialogResult lockedFeatureFlag = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(
            "Insert Online Picture",
            null,
            TriggeredBySource.Other);

        if (lockedFeatureFlag.IsDisplayed && !lockedFeatureFlag.Continue)
        {
            return selectedImages;
        }

        var gallery = new OnlineGallery(mimes, singleSelectionMode);
        if (owner != null)
        {
            gallery.Owner = owner;
        }
        if (gallery.ShowDialog() == true)
        {
            // Downloads run one after another on the calling thread, blocking until each finishes.
            foreach (var img in gallery.SelectedImages)
            {
                var destination = fileSystem.GetTempFileName();
                try
                {
                    // The async calls are waited on synchronously, and the response body is copied
                    // to the temp file as returned.
                    using (HttpResponseMessage response = HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, img.Uri)).GetAwaiter().GetResult())
                    using (Stream inputStream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                    using (FileStream fs = new FileStream(destination, FileMode.Append))
                    {
                        inputStream.CopyTo(fs);
                        selectedImages.Add(new ImageResult
                        {
                            Path = destination,
                            MIME = img.MIME,
                            ContextLink = img.ContextLink,
                            LicenseLink = img.LicenseLink,
                            LicenseAbbreviation = img.LicenseAbbreviation
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A failed image is logged and skipped, so the remaining images still download
                    // and the result may hold fewer entries than were selected.
                    Log.WriteRelease(nameof(OnlineGallery), ex.StackTrace);
                }
            }
        }

        return selectedImages;
    }

    private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
    {
        // An item whose image fails to load is removed from the results.
        ViewModel.Remove(ViewModelFor(sender));
    }


    private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        var vm = ViewModelFor(sender);
        if (vm != null)
        {
            // Any resize clears the hover state of the item under the resized grid.
            vm.Active = false;
        }
    }
}
