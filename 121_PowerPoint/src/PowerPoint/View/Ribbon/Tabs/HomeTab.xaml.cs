/*
 * Code-behind for the Home ribbon tab, wiring its controls to the PowerPointViewModel found in
 * DataContext. It adds keyboard gestures to the paragraph-direction tooltips, adds slides or
 * applies layouts from the dropdowns, and reports the paste dropdown state to the view model. It
 * keeps the shapes gallery and the Insert Text Box toggle in step with insertion: the view model's
 * InsertAutoShape event selects the matching gallery item, and the slide's ShapeInserted event
 * clears both. DataContextChanged moves the InsertAutoShape subscription from the old view model
 * to the new one.
 */
using DocumentLibrary;
using MiraLor;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using MiraLor.ResourceManagement.ControlEnhancers;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using TextEditing;
using System.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;
using Telerik.Windows.Controls.Primitives;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for HomeTab.xaml
    /// </summary>
    public partial class HomeTab : OfficeRadRibbonTab
    {
        public HomeTab()
        {
            InitializeComponent();

            // Only tooltips that are ScreenTips get a gesture added to their title; any other
            // tooltip is left as it is.
            var getTitle = TooltipEnhancersHelper.GetTooltipTitleForGesture;
            var titleLTR = this.ParaLTR.ToolTip as ScreenTip;
            if (titleLTR != null)
                titleLTR.Title = getTitle(titleLTR.Title, TextEditor.LTRGesture);

            var titleRTL = this.ParaRTL.ToolTip as ScreenTip;
            if (titleRTL != null)
                titleRTL.Title = getTitle(titleRTL.Title, TextEditor.RTLGesture);
        }

        private void AddSlide_SelectionChanged(object sender, object arg)
        {
            var layoutInfoWin = arg as LayoutInfoWin;
            // The slide is added just after the current one: with Idx 2 it goes in at 3.
            if (layoutInfoWin != null)
                ViewModel?.AddSlide(layoutInfoWin.ItemID, ViewModel.Idx + 1);

            // The dropdown closes even when arg is not a LayoutInfoWin.
            this.NewSlideDropDown.IsOpen = false;
        }

        /// <summary>
        /// The layout menu's items stand in a popup outside the tab's name scope, so the chosen layout is sent to the
        /// view model here, as a new slide's is.
        /// </summary>
        private void SetLayout_Click(object sender, RoutedEventArgs e)
        {
            var layoutInfoWin = (sender as FrameworkElement)?.DataContext as LayoutInfoWin;
            // With a null ViewModel the ?. chain yields null, and null == true is false, so
            // nothing runs.
            if (layoutInfoWin != null && ViewModel?.SetLayoutCommand.CanExecute(layoutInfoWin.ItemID) == true)
                ViewModel.SetLayoutCommand.Execute(layoutInfoWin.ItemID);

            this.LayoutDropDown.IsOpen = false;
        }

        private void RadMenuItem_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Each mouse move puts the item back into its Normal visual state.
            System.Windows.VisualStateManager.GoToState(sender as FrameworkElement, "Normal", false);
        }

        Slide SlideInstance
        {
            get
            {
                // Any missing link in this chain gives null.
                var pptWindow = (System.Windows.Application.Current.MainWindow as PPTWindow);
                var slideInstance = pptWindow?.PPTViewer?.SlideRulerWrapper?.SlideInstance;
                return slideInstance;
            }
        }

        private void HomeTab_Loaded(object sender, RoutedEventArgs e)
        {
            var slide = SlideInstance;
            // Loaded can fire many times, so a handler is added only when the slide differs from
            // the one last subscribed.
            if (slide != null && slide != subscribedSlide)
            {
                subscribedSlide = slide;
                slide.ShapeInserted += (s, ev) =>
                {
                    this.InsertTextBoxBtn.IsChecked = false;
                    this.ShapesGallery.SelectedItem = null;
                };
            }

        }

        /// <summary>
        /// The slide that HomeTab_Loaded last subscribed to, used to avoid adding its handler
        /// twice.
        /// </summary>
        private Slide subscribedSlide;

        private void InsertTextBox_Click(object sender, RoutedEventArgs e)
        {
            // Picking the text box clears any shape chosen in the gallery.
            this.ShapesGallery.SelectedItem = null;
        }

        private void FormatPainter_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double click handled keeps it from going on to the button.
            e.Handled = true;

            ViewModel.IsApplyingFormatPainter = true;
            ViewModel.IsApplyingFormatPainter = true;
        }

        private void RadRibbonSplitButton_DropDownOpening(object sender, RoutedEventArgs e)
        {
            // True while the paste split button's dropdown is open; DropDownClosed sets it back to
            // false.
            ViewModel.PasteOptionsRibbonShown = true;
        }

        private void RadRibbonSplitButton_DropDownClosed(object sender, RoutedEventArgs e)
        {
            ViewModel.PasteOptionsRibbonShown = false;
        }

        private void NewSlideDropDown_DropDownOpening(object sender, RoutedEventArgs e)
        {
            // A path-only binding reads LayoutGroups from SlideLayouts' own DataContext; it is set
            // again on each opening.
            SlideLayouts.SetBinding(ItemsControl.ItemsSourceProperty, nameof(ViewModel.LayoutGroups));
        }

        private void OfficeRadRibbonTab_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as PowerPointViewModel;
            if (oldViewModel != null)
                oldViewModel.InsertAutoShape -= ViewModel_InsertAutoShape;
            if (ViewModel != null)
            {
                // Removing before adding keeps a single subscription if the same view model is set
                // again.
                ViewModel.InsertAutoShape -= ViewModel_InsertAutoShape;
                ViewModel.InsertAutoShape += ViewModel_InsertAutoShape;
            }
        }

        private void ViewModel_InsertAutoShape(object sender, InsertAutoShapeEventArgs e)
        {
            //Ensure insert textbox ribbon item is not checked.
            this.InsertTextBoxBtn.IsChecked = false;
            // The gallery shows the shape only when it is not inserted immediately. Every item
            // whose ShapeType matches is selected in turn, so the last match stays selected; with
            // no match, the selection is left unchanged.
            if (!e.Immediately)
            {
                foreach (object shapeItem in this.ShapesGallery.Items)
                {
                    if (shapeItem is RibbonGalleryDataItem galleryData)
                    {
                        if (galleryData.Data is ShapeType shapeType)
                        {
                            if (shapeType == e.ShapeType)
                            {
                                this.ShapesGallery.SelectedItem = shapeItem;
                            }
                        }
                    }
                }
            }
        }

        private void ShapesGallery_SelectionChanged(object sender, InsertAutoShapeEventArgs e)
        {
            ViewModel.OnInsertAutoShape(e);
        }

        /// <summary>
        /// Null when DataContext is not a PowerPointViewModel; the handlers that do not use ?.
        /// assume it is set.
        /// </summary>
        private PowerPointViewModel ViewModel
        {
            get { return this.DataContext as PowerPointViewModel; }
        }
        private void SlideLayouts_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key except Tab is marked handled, so the layouts list ignores other keys while
            // Tab is left to move focus.
            if (e.Key != System.Windows.Input.Key.Tab)
                e.Handled = true;
        }
    }
}
