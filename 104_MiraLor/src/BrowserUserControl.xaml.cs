/*
 * Code-behind for a file browser control that exposes visibility, mode and margin settings as
 * dependency properties, and sizes its FilesAndFolders element from an ancestor ScrollViewer.
 * SetNestedScrollerBindings builds two multi-bindings whose RelativeSource uses the current
 * NestedScrollerAncestorLevel. The constructor runs it once with the default level of 1. The
 * level's change callback runs it again, because the level is copied into each RelativeSource when
 * that binding is built, and existing bindings do not pick up later changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for BrowserUserControl.xaml
    /// </summary>
    public partial class BrowserUserControl : UserControl
    {
        /// <summary>
        /// Both visibility settings default to Visible and IsOpenMode defaults to true, so a host
        /// that sets nothing gets all of these turned on.
        /// </summary>
        public static readonly DependencyProperty UploadFileVisibilityProperty
            = DependencyProperty.Register("UploadFileVisibility", typeof(Visibility), typeof(BrowserUserControl), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty IsOpenModeProperty
            = DependencyProperty.Register("IsOpenMode", typeof(bool), typeof(BrowserUserControl), new PropertyMetadata(true));
        public static readonly DependencyProperty OpenInFileExplorerVisibilityProperty
            = DependencyProperty.Register("OpenInFileExplorerVisibility", typeof(Visibility), typeof(BrowserUserControl), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// The default of 1 makes FindAncestor pick the nearest enclosing ScrollViewer; a value of
        /// 2 skips that one and uses the next ScrollViewer up, and so on.
        /// </summary>
        public static readonly DependencyProperty NestedScrollerAncestorLevelProperty
            = DependencyProperty.Register("NestedScrollerAncestorLevel", typeof(int), typeof(BrowserUserControl),
            new PropertyMetadata(1, new PropertyChangedCallback(NestedScrollerAncestorLevelChanged)));

        public Visibility UploadFileVisibility
        {
            get { return (Visibility)GetValue(UploadFileVisibilityProperty); }
            set { SetValue(UploadFileVisibilityProperty, value); }
        }

        public bool IsOpenMode
        {
            get { return (bool)GetValue(IsOpenModeProperty); }
            set { SetValue(IsOpenModeProperty, value); }
        }

        public Visibility OpenInFileExplorerVisibility
        {
            get { return (Visibility)GetValue(OpenInFileExplorerVisibilityProperty); }
            set { SetValue(OpenInFileExplorerVisibilityProperty, value); }
        }

        public int NestedScrollerAncestorLevel
        {
            get { return (int)GetValue(NestedScrollerAncestorLevelProperty); }
            set { SetValue(NestedScrollerAncestorLevelProperty, value); }
        }

        /// <summary>
        /// The default is 4 left, 12 top, 4 right and 12 bottom.
        /// </summary>
        public static readonly DependencyProperty OpenInBrowserFolderButtonMarginProperty
             = DependencyProperty.Register(nameof(OpenInBrowserFolderButtonMargin), typeof(Thickness), typeof(BrowserUserControl), new PropertyMetadata(new Thickness(4, 12, 4, 12)));

        public Thickness OpenInBrowserFolderButtonMargin
        {
            get { return (Thickness)GetValue(OpenInBrowserFolderButtonMarginProperty); }
            set { SetValue(OpenInBrowserFolderButtonMarginProperty, value); }
        }

        public BrowserUserControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because FilesAndFolders is a named element that
            // only exists once the XAML has loaded.
            SetNestedScrollerBindings();
        }

        /// <summary>
        /// Calling this again replaces the earlier bindings, since SetBinding on the same target
        /// property overwrites the one already there.
        /// </summary>
        public void SetNestedScrollerBindings()
        {
            MultiBinding maxHeightBind = new MultiBinding();
            maxHeightBind.Converter = new NestedScrollViewersConverter();
            // Binding order matters: the converter gets extent height, viewport height and then
            // the element itself, in that order.
            maxHeightBind.Bindings.Add(
                new Binding("ExtentHeight")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollViewer), NestedScrollerAncestorLevel),
                });
            maxHeightBind.Bindings.Add(
                new Binding("ViewportHeight")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollViewer), NestedScrollerAncestorLevel),
                });
            // A path-less binding with RelativeSource.Self passes the target element,
            // FilesAndFolders, to the converter as the third value.
            maxHeightBind.Bindings.Add(
                new Binding()
                {
                    RelativeSource = RelativeSource.Self,
                });
            FilesAndFolders.SetBinding(FrameworkElement.MaxHeightProperty, maxHeightBind);

            MultiBinding maxWidthBind = new MultiBinding();
            // The same converter type is reused for the horizontal case, with this flag set so it
            // receives widths instead of heights.
            maxWidthBind.Converter = new NestedScrollViewersConverter() { WidthInstaedOfHeight = true };
            maxWidthBind.Bindings.Add(
                new Binding("ExtentWidth")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollViewer), NestedScrollerAncestorLevel),
                });
            maxWidthBind.Bindings.Add(
                new Binding("ViewportWidth")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollViewer), NestedScrollerAncestorLevel),
                });
            maxWidthBind.Bindings.Add(
                new Binding()
                {
                    RelativeSource = RelativeSource.Self,
                });
            // This result is applied to Width, while the vertical result above is applied to
            // MaxHeight.
            FilesAndFolders.SetBinding(FrameworkElement.WidthProperty, maxWidthBind);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private static void NestedScrollerAncestorLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so it casts the changed object back to the control to
            // rebuild the bindings with the new level.
            BrowserUserControl moreControl = d as BrowserUserControl;
            moreControl.SetNestedScrollerBindings();
        }
    }
}
