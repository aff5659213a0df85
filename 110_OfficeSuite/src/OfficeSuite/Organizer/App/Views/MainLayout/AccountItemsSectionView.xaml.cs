/*
 * Hosts the account tree and moves it between this control and a floating popup as the display
 * mode changes. The popup and the tree grid both come from the control's resources.
 * OnDisplayModeChanged makes one of them the control's Content and re-parents the grid to match.
 * Exits from floating mode go through MainLayoutPanel.ChangeDisplayModeCommand. They are triggered
 * when the popup closes, the tree selection changes or the main layout type changes. A button
 * requests the default mode.
 */
using CommonServiceLocator;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Framework.Wpf.Controls;
using OfficeSuite.Mail.Wpf.Controls;
using OfficeSuite.Organizer.App.Controls.MainLayout;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace OfficeSuite.Organizer.App.Views.MainLayout
{
    public partial class AccountItemsSectionView : UserControlBase, ICompactControl
    {
        /// <summary>
        /// Popup shown in floating mode; its size is bound to this control's actual size in the
        /// constructor.
        /// </summary>
        private readonly QuareFen.Wpf.Controls.Popups.OfficeSuitePopup floatingTreeViewPopup;

        /// <summary>
        /// The tree grid, held either as this control's Content or as the popup's Child; it must be
        /// detached from one before it is attached to the other.
        /// </summary>
        private readonly Grid accountItemsControl;
        private readonly IBinding layoutChangedBinding;


        /// <summary>
        /// Used when created from XAML; ServiceLocator.Current must already be set up.
        /// </summary>
        public AccountItemsSectionView() : this(ServiceLocator.Current.GetInstance<ILayoutSettings>())
        {
        }

        public AccountItemsSectionView(ILayoutSettings layoutSettings)
        {
            InitializeComponent();

            floatingTreeViewPopup = Resources["FloatingTreeViewPopup"] as QuareFen.Wpf.Controls.Popups.OfficeSuitePopup;
            accountItemsControl = Resources["AccountItemsContent"] as Grid;

            // The popup's Width is bound one way to this control's ActualWidth, and its Height to
            // its ActualHeight.
            var heightBinding = new System.Windows.Data.Binding(nameof(ActualWidth))
            {
                Source = this,
                Mode = System.Windows.Data.BindingMode.OneWay,
            };

            var widthBinding = new System.Windows.Data.Binding(nameof(ActualHeight))
            {
                Source = this,
                Mode = System.Windows.Data.BindingMode.OneWay,
            };

            floatingTreeViewPopup.SetBinding(WidthProperty, heightBinding);
            floatingTreeViewPopup.SetBinding(HeightProperty, widthBinding);
            // Starts docked: the grid stays the Content until floating mode is entered.
            Content = accountItemsControl;

            // as soon as layout is changed, undock tree view from popup back to control
            layoutChangedBinding = layoutSettings
                .BindProperty(ls => ls.MainLayoutType)
                .ToCommand(_ =>
                {
                    CompactLayoutIfFloating();
                });
        }

        private void OfficeSuitePopup_Closed(object sender, QuareFen.Wpf.Controls.Popups.PopupClosedEventArgs e)
        {
            // Closing the popup in any non-default mode, floating included, requests compact mode
            // so the state does not stay floating without a popup.
            if (CompactControlProperties.GetDisplayMode(this) != DisplayMode.Default)
            {
                MainLayoutPanel.ChangeDisplayModeCommand.Execute(DisplayMode.Compact, this);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MainLayoutPanel.ChangeDisplayModeCommand.Execute(DisplayMode.Default, this);
        }

        public void OnDisplayModeChanged(DisplayMode displayMode)
        {
            if (displayMode == DisplayMode.Floating)
            {
                // With a part definition, the popup opens at MinWidth and widens to
                // MinExpandedWidth over 0.1 s while the content fades in over 0.2 s. Without one,
                // it simply opens.
                var part = MainLayoutPanel.GetPartDefinition(this);
                if (part != null)
                {
                    var widthAnimation = new DoubleAnimation(
                        part.MinExpandedWidth, TimeSpan.FromSeconds(.1));
                    var opacityAnimation = new DoubleAnimation(0.0, 1.0, TimeSpan.FromSeconds(.2));

                    // Passing null stops any running animation, so the Width and Opacity set next
                    // are not overridden by an earlier transition.
                    floatingTreeViewPopup.BeginAnimation(WidthProperty, null);
                    accountItemsControl.BeginAnimation(OpacityProperty, null);

                    floatingTreeViewPopup.Width = part.MinWidth;
                    // The popup replaces the grid as Content before the grid becomes its Child, so
                    // the grid never has two parents.
                    Content = floatingTreeViewPopup;
                    floatingTreeViewPopup.Child = accountItemsControl;
                    floatingTreeViewPopup.PlacementTarget = this;
                    floatingTreeViewPopup.IsOpen = true;

                    accountItemsControl.BeginAnimation(OpacityProperty, opacityAnimation);
                    floatingTreeViewPopup.BeginAnimation(WidthProperty, widthAnimation);
                }
                else
                {
                    Content = floatingTreeViewPopup;
                    floatingTreeViewPopup.Child = accountItemsControl;
                    floatingTreeViewPopup.PlacementTarget = this;
                    floatingTreeViewPopup.IsOpen = true;
                }
            }
            else
            {
                // Mirror of the floating order: the grid leaves the popup before it becomes the
                // Content again, then the popup closes.
                floatingTreeViewPopup.Child = null;
                Content = accountItemsControl;
                floatingTreeViewPopup.Close(true, false);
            }
        }

        private void CompactLayoutIfFloating()
        {
            // Acts only in floating mode, so selection or layout changes leave docked and compact
            // modes alone.
            if (CompactControlProperties.GetDisplayMode(this) == DisplayMode.Floating)
            {
                MainLayoutPanel.ChangeDisplayModeCommand.Execute(DisplayMode.Compact, this);
            }
        }

        private void TreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CompactLayoutIfFloating();
        }
    }
}
