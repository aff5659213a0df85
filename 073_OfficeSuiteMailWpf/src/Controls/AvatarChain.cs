/*
 * Hosts two visual children in its own VisualCollection: a ListItemAvatar made in the constructor
 * and a Chain made only when MeasureOverride first sees the Chain flag in AvatarChainVisibility.
 * MeasureOverride shows or hides each child from those flags and returns the constraint, using the
 * larger child size on any infinite axis. ArrangeOverride first refreshes the DPI used for pixel
 * snapping, then gives the avatar the full bounds and shifts the chain right so that its line is
 * centred under the avatar. The chain is inserted at index 0, so it renders before the avatar and
 * appears beneath it.
 */
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Wpf.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OfficeSuite.Mail.Wpf.Controls;

public class AvatarChain : Control
{
    /// <summary>
    /// Default is 1; the chain's LineThickness is bound to this property, and ArrangeOverride reads
    /// that bound value to centre the line.
    /// </summary>
    public static readonly DependencyProperty ChainLineThicknessProperty =
        DependencyProperty.Register("ChainLineThickness", typeof(double), typeof(AvatarChain), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Default None hides the avatar and never creates the chain; the Chain and Avatar flags are
    /// tested separately with HasFlag.
    /// </summary>
    public static readonly DependencyProperty AvatarChainVisibilityProperty =
        DependencyProperty.Register("AvatarChainVisibility", typeof(AvatarChainVisibility), typeof(AvatarChain), new FrameworkPropertyMetadata(AvatarChainVisibility.None, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Read only at the moment the chain is created in MeasureOverride, so a later change does not
    /// restyle an existing chain.
    /// </summary>
    public static readonly DependencyProperty ChainStyleProperty =
        DependencyProperty.Register("ChainStyle", typeof(Style), typeof(AvatarChain), new PropertyMetadata(null));

    public double ChainLineThickness { get => (double)GetValue(ChainLineThicknessProperty); set => SetValue(ChainLineThicknessProperty, value); }

    public AvatarChainVisibility AvatarChainVisibility { get => (AvatarChainVisibility)GetValue(AvatarChainVisibilityProperty); set => SetValue(AvatarChainVisibilityProperty, value); }

    public Style ChainStyle { get => (Style)GetValue(ChainStyleProperty); set => SetValue(ChainStyleProperty, value); }


    private ListItemAvatar avatar;

    private Chain chain;

    /// <summary>
    /// Owns the children; its order is the render order and the index order GetVisualChild serves.
    /// </summary>
    private VisualCollection visualCollection;
    /// <summary>
    /// Updated with the control's DPI at the start of each arrange, before any value is snapped.
    /// </summary>
    private DevicePixelSnapSource devicePixelSnapSource = new();
    private DevicePixelSnap DevicePixelSnap => devicePixelSnapSource.DevicePixelSnap;

    public AvatarChain()
    {
        visualCollection = new VisualCollection(this);

        avatar = new ListItemAvatar();
        visualCollection.Add(avatar);
    }

    protected override int VisualChildrenCount => visualCollection.Count;

    protected override Size MeasureOverride(Size constraint)
    {
        if (AvatarChainVisibility.HasFlag(AvatarChainVisibility.Chain))
        {
            if (chain == null)
            {
                chain = new Chain();
                chain.Style = this.ChainStyle;
                chain.CreateBinding(Chain.LineThicknessProperty, this, nameof(this.ChainLineThickness));
                // Index 0 moves the avatar to index 1, so the avatar is drawn over the chain.
                visualCollection.Insert(0, chain);
            }

            chain.Visibility = Visibility.Visible;
            chain.Measure(constraint);
        }
        else
        {
            if (chain != null)
            {
                // Hidden rather than Collapsed, and no new Measure call, so the chain's last
                // DesiredSize still feeds the size computed below.
                chain.Visibility = Visibility.Hidden;
            }
        }

        if (AvatarChainVisibility.HasFlag(AvatarChainVisibility.Avatar))
        {
            avatar.Visibility = Visibility.Visible;
        }
        else
        {
            // A collapsed element measures to zero size, so a hidden avatar adds nothing to the
            // fallback size.
            avatar.Visibility = Visibility.Collapsed;
        }

        avatar.Measure(constraint);

        // Finite axes keep the full constraint; only infinite axes shrink to content. Example:
        // constraint 32 by infinity, avatar 32 by 32, chain 1 by 0 gives 32 by 32.
        var result = constraint;
        if (double.IsInfinity(constraint.Height))
        {
            result.Height = Math.Max(avatar?.DesiredSize.Height ?? 0, chain?.DesiredSize.Height ?? 0);
        }

        if (double.IsInfinity(constraint.Width))
        {
            result.Width = Math.Max(avatar?.DesiredSize.Width ?? 0, chain?.DesiredSize.Width ?? 0);
        }

        return result;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        // Must run before SnapValue so snapping uses the current DPI.
        this.devicePixelSnapSource.SetDpiScaleFrom(this);
        if (chain != null)
        {
            // this leftWidth calculation has a chance to break if chain and avatar have different sizes than the one expected.

            double leftWidth = DevicePixelSnap.SnapValue((arrangeBounds.Width - avatar.DesiredSize.Width) / 2);
            // Example: bounds width 40 and avatar width 32 give leftWidth 4; line thickness 2
            // gives 15, so the chain starts at x 19 and its line spans 19 to 21, centred on 20.
            var centerTheChain = DevicePixelSnap.SnapValue((avatar.DesiredSize.Width - chain.LineThickness) / 2);
            chain.Arrange(new Rect(leftWidth + centerTheChain, 0, arrangeBounds.Width, arrangeBounds.Height));
        }

        if (avatar != null)
        {
            // The avatar always gets the whole arrange rectangle; ListItemAvatar decides its own
            // placement inside it.
            avatar.Arrange(new Rect(0, 0, arrangeBounds.Width, arrangeBounds.Height));
        }

        return arrangeBounds;
    }

    /// <summary>
    /// Returns a clip only when ClipToBounds is set; null means no layout clip, so the chain may
    /// draw past the bounds.
    /// </summary>
    protected override Geometry GetLayoutClip(Size layoutSlotSize)
    {
        if (this.ClipToBounds)
        {
            return new RectangleGeometry(new Rect(RenderSize));
        }
        else
        {
            return null;
        }
    }

    protected override Visual GetVisualChild(int index)
    {
        return visualCollection[index];
    }
}
