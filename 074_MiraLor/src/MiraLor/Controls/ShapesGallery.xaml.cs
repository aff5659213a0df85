/*
 * Shows every auto-shape type in a ribbon gallery and reports the one the user picks through
 * ShapeSelectionChanged. The constructor fills the items at once if AllShapes already has its
 * shape set, otherwise it waits for AllShapes.AutoShapesInitialized. Items are built only while
 * ItemsSource is null, so a theme change nulls it and clears the shared image cache before
 * rebuilding. Selection and the Space key report with Immediately false; a stylus press on an
 * item's image reports with Immediately true.
 */
using commonDotNetWithSWIG.Descriptors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls;

using DocumentLibrary;
using Fluent;

public sealed class RibbonGalleryDataItem
{
    //////////////
    // Public protocol
    //

    public string Header { get; set; }
    /// <summary>
    /// Holds the ShapeType boxed as object; each handler below acts only when it unboxes to
    /// ShapeType.
    /// </summary>
    public object Data { get; set; }
    public System.Windows.Media.ImageSource Image { get; set; }
    public string AutomationId { get; set; }
}

public partial class ShapesGallery: InRibbonGallery
{
    //////////////
    // Events

    public event EventHandler<InsertAutoShapeEventArgs> ShapeSelectionChanged;

    //////////////
    // Public protocol
    //

    public ICommand ThemeChangedCommand { init; get; }

    public ShapesGallery()
    {
        InitializeComponent();
        if (AllShapes.ShapesLoaded)
        {
            OnAutoShapesLoaded();
        }
        else
        {
            // The handler removes itself on the first set that loads shapes, so the static event
            // does not keep this gallery alive or fire for it on later sets.
            AllShapes.AutoShapesInitialized += OnAutoShapesInitialized;
        }
        // The command parameter is ignored; the new theme is read from ApplicationThemeManager
        // inside AllShapes.
        ThemeChangedCommand = new DelegateCommand(currentTheme => OnThemeChanged());
    }

    //////////////
    // Private methods
    //

    private void OnThemeChanged()
    {
        // Clearing first lets OnAutoShapesLoaded rebuild, since it does nothing while items are
        // set.
        ItemsSource = null;

        AllShapes.UpdateOnApplicationThemeChanged();
        if (AllShapes.ShapesLoaded)
        {
            OnAutoShapesLoaded();
        }
    }

    private void OnAutoShapesInitialized(object sender, EventArgs e)
    {
        if (AllShapes.ShapesLoaded)
            AllShapes.AutoShapesInitialized -= OnAutoShapesInitialized;
        OnAutoShapesLoaded();
    }

    private void OnAutoShapesLoaded()
    {
        if (ItemsSource == null)
        {

            // groupId is the group's index in SHAPE_GROUPS, so every rectangle gets
            // GetDescription(0) as header and every line GetDescription(1); AutomationId is the
            // type name plus ShapeItem, e.g. RectangleShapeItem. The first SHAPE_IMAGES read draws
            // the whole cache.
            var shapeGalleryItems = AllShapes.SHAPE_GROUPS
                .SelectMany((group, groupId) => group.Select(s => new RibbonGalleryDataItem()
                {
                    Data = s,
                    AutomationId = $"{s}ShapeItem",
                    Image = AllShapes.SHAPE_IMAGES[s],
                    Header = SlidesShapeItemTextDescriptor.GetDescription(groupId)
                })).ToArray();

            ItemsSource = shapeGalleryItems;
        }
    }

    private void ShapesGallery_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        InRibbonGallery senderGallery = sender as InRibbonGallery;
        RibbonGalleryDataItem selectedItem = senderGallery?.SelectedItem as RibbonGalleryDataItem;
        if (selectedItem?.Data is ShapeType shapeType)
        {
            ShapeSelectionChanged?.Invoke(this, new InsertAutoShapeEventArgs(shapeType, false));
        }
    }

    private void Image_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // A press with no stylus device returns here, so only stylus presses report an immediate
        // insert.
        if (e.StylusDevice == null)
        {
            return;
        }

        object theObject = sender;

        FrameworkElement mySender = theObject as FrameworkElement;
        if (mySender != null)
        {
            RibbonGalleryDataItem itemData = mySender.DataContext as RibbonGalleryDataItem;
            if (itemData != null)
            {
                object data = itemData.Data;
                if (data is ShapeType)
                {
                    ShapeType shapeType = (ShapeType)data;
                    ShapeSelectionChanged?.Invoke(this, new InsertAutoShapeEventArgs(shapeType, true));
                }
            }
        }
    }

    private void OfficeRibbonGallery_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Space reports the item whose DataContext is the sender, not the gallery's SelectedItem.
        if (e.Key == Key.Space)
        {
            FrameworkElement rg = sender as FrameworkElement;
            if (rg != null)
            {
                RibbonGalleryDataItem item = rg.DataContext as RibbonGalleryDataItem;
                if (item != null)
                {
                    object data = item.Data;
                    if (data is ShapeType)
                    {
                        ShapeType shapeType = (ShapeType)data;
                        ShapeSelectionChanged?.Invoke(this, new InsertAutoShapeEventArgs(shapeType, false));
                    }
                }
            }
        }
    }
}
