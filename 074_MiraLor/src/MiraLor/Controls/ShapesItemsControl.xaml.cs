/*
 * Shows the auto-shape catalogue as named groups of thumbnails and reports a picked shape through
 * its SelectionChanged event. Items are built once the catalogue has loaded, either at
 * construction or when its initialization event fires, and the build is queued on the application
 * dispatcher. A theme change clears the items, refreshes the catalogue and rebuilds them. Picks
 * come from list selection, or from a stylus press on an image, which is marked handled and
 * flagged in the event args.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using commonDotNetWithSWIG.Descriptors;
using commonRSSwigDotNet;
using DocumentLibrary;

namespace MiraLor.Controls
{
    public sealed class ShapeInfoWin : ThumbnailInfoViewModel<ShapeType>
    {
    }

    public partial class ShapesItemsControl : ItemsControl
    {
        /// <summary>
        /// Index of a group to leave out; -1 matches none because group indices start at 0.
        /// </summary>
        public int HideGroup { get; set; } = -1;
        /// <summary>
        /// Shape filtered out of every group it appears in.
        /// </summary>
        public ShapeType HideShape { get; set; } = ShapeType.UnknownShapeType;
        public event EventHandler<InsertAutoShapeEventArgs> SelectionChanged;

        public ShapesItemsControl()
        {
            ThemeChangedCommand = new DelegateCommand(param =>
            {
                OnApplicationThemeChanged();
            });
                InitializeComponent();

            if (AllShapes.ShapesLoaded)
            {
                OnAutoShapesLoaded();
            }
            else
            {
                AllShapes.AutoShapesInitialized += AllShapes_AutoShapesInitialized;
            }
        }

        private void AllShapes_AutoShapesInitialized(object sender, EventArgs e)
        {
            // Unsubscribes only once the catalogue reports loaded, but rebuilds on every
            // notification.
            if (AllShapes.ShapesLoaded)
                AllShapes.AutoShapesInitialized -= AllShapes_AutoShapesInitialized;
            OnAutoShapesLoaded();
        }

        private void OnAutoShapesLoaded()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (System.Action)(() =>
            {
                // The ?? keeps items already set, so a rebuild needs ItemsSource cleared first.
                // Groups are named by index before the group filter runs, so hiding one does not
                // shift the others' names.
                ItemsSource = ItemsSource ?? AllShapes.SHAPE_GROUPS.Select((group, groupId) => new GroupThumbnailInfoViewModel<ShapeInfoWin>
                {
                    Name = SlidesShapeItemTextDescriptor.GetDescription(groupId),
                    Items = group.Where(s => s != HideShape).Select(s => new ShapeInfoWin
                    {
                        ItemID = s,
                        Image = AllShapes.SHAPE_IMAGES[s],
                        AutomationId = $"{s}ShapeItem"
                    }).ToArray()
                }).Where((group, groupId) => groupId != HideGroup).ToArray();
            }));
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox list && list.SelectedItem is ShapeInfoWin item)
            {
                SelectionChanged?.Invoke(sender, new InsertAutoShapeEventArgs(item.ItemID));
                // Clearing the selection lets the same shape be picked again; the SelectionChanged
                // this raises has no selected item and is skipped by the check above.
                list.SelectedIndex = -1;
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only stylus-driven presses are handled here; plain mouse clicks go through list
            // selection.
            if (e.StylusDevice != null)
            {
                if (sender is FrameworkElement list && list.DataContext is ShapeInfoWin item)
                {
                    SelectionChanged?.Invoke(sender, new InsertAutoShapeEventArgs(item.ItemID, true));
                    e.Handled = true;
                }
            }
        }

        public ICommand ThemeChangedCommand { get; init; }

        private void OnApplicationThemeChanged()
        {
            if (AllShapes.ShapesLoaded)
            {
                // Clearing ItemsSource first is what lets OnAutoShapesLoaded replace the items.
                ItemsSource = null;
                AllShapes.UpdateOnApplicationThemeChanged();
                OnAutoShapesLoaded();
            }
        }
    }
}
