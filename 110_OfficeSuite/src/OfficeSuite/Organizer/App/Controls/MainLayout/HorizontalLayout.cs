/*
 * Lays out mail-window parts side by side inside an owner panel: an account list, a mail list, a
 * mail viewer, two splitter thumbs and a banderol strip placed on top of the last three. Each
 * part's size lives in a LayoutPartDefinition, matched to its element through the
 * HorizontalLayoutPartType attached property. A thumb drag stores its horizontal change on the
 * thumb and invalidates measure. MeasureOverride then applies that change, enforces the account
 * list's width rules, fits widths and heights to the available size and measures every element.
 * ArrangeOverride places the elements left to right in the order the definition map yields them.
 */
using OfficeSuite.Organizer.App.Controls.MainLayout;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using static OfficeSuite.Organizer.App.Controls.MainLayout.LayoutBase;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public class HorizontalLayout : LayoutBase
    {
        /// <summary>
        /// Keyed by the part type read from each definition, so each part type can have only one
        /// definition; Add throws on a second definition with the same type.
        /// </summary>
        protected Dictionary<HorizontalLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap = new Dictionary<HorizontalLayoutPartType, LayoutPartDefinition>();

        public HorizontalLayout(MainLayoutPanel panel, IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
        {
            foreach (var partDefinition in layoutPartDefinitions)
            {
                // The part type is read from the definition object itself, so every definition
                // must carry the attached HorizontalLayoutPartType value before it is passed in.
                LayoutPartDefinitionsMap.Add(GetHorizontalLayoutPartType(partDefinition), partDefinition);
            }

            // Owner must be set before the thumb lookups below, which search its children; First
            // throws if either thumb is missing.
            Owner = panel;

            // The variable names are crossed with the thumb types they look up. Both thumbs
            // share every handler, so the swap does not affect resizing or notifications.
            var leftThumbElement = Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.RightThumb);
            var rightThumbElement = Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.LeftThumb);

            // Weak handlers let the thumbs raise events without the thumbs keeping this layout
            // alive.
            WeakEventManager<Thumb, System.Windows.Controls.Primitives.DragDeltaEventArgs>.AddHandler(leftThumbElement, "DragDelta", Thumb_DragDelta);
            WeakEventManager<Thumb, System.Windows.Controls.Primitives.DragDeltaEventArgs>.AddHandler(rightThumbElement, "DragDelta", Thumb_DragDelta);
            WeakEventManager<Thumb, System.Windows.Controls.Primitives.DragCompletedEventArgs>.AddHandler(rightThumbElement, "DragCompleted", Thumb_DragCompleted);
            WeakEventManager<Thumb, System.Windows.Controls.Primitives.DragStartedEventArgs>.AddHandler(rightThumbElement, "DragStarted", Thumb_DragStarted);
            WeakEventManager<Thumb, System.Windows.Controls.Primitives.DragCompletedEventArgs>.AddHandler(leftThumbElement, "DragCompleted", Thumb_DragCompleted);
            WeakEventManager<Thumb, System.Windows.Controls.Primitives.DragStartedEventArgs>.AddHandler(leftThumbElement, "DragStarted", Thumb_DragStarted);

        }

        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            (Owner as IResizableLayout)?.RaiseResizingStarted();
        }

        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
             (Owner as IResizableLayout)?.RaiseResizingCompleted();
        }

        public static void SetHorizontalLayoutPartType(DependencyObject element, HorizontalLayoutPartType value)
        {
            element.SetValue(HorizontalLayoutPartTypeProperty, value);
        }

        public static HorizontalLayoutPartType GetHorizontalLayoutPartType(DependencyObject element)
        {
            return (HorizontalLayoutPartType)element.GetValue(HorizontalLayoutPartTypeProperty);
        }

        /// <summary>
        /// Overwrites the thumb's pending delta instead of adding to it, then invalidates measure
        /// so that MeasureOverride applies the change through ApplyThumbDeltas.
        /// </summary>
        public void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);

            (Owner).InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the account list out of the band between MaxCompactWidth and MinExpandedWidth.
        /// Above MaxCompactWidth it grows to MinExpandedWidth; below it, it snaps to MinWidth and
        /// turns compact. Any width gained or lost is balanced against the mail viewer. Example:
        /// MinWidth 48, MaxCompactWidth 120, MinExpandedWidth 200. A width of 150 becomes 200 and
        /// the viewer loses 50. A width of 100 gives a delta of 48 - 100 = -52, so the width
        /// becomes 48 and the viewer gains 52.
        /// </summary>
        private void EnsureAccountItemsMinExpandedWidth()
        {
            var accountItemsDef = LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems];
            var mailViewerDef = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer];

            var accountItemsElement = FindFrameworkElement(HorizontalLayoutPartType.AccountItems);

            if (QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.LessThan(accountItemsDef.Width, accountItemsDef.MinExpandedWidth))
            {
                if (QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.GreaterThan(accountItemsDef.Width, accountItemsDef.MaxCompactWidth))
                {
                    var delta = accountItemsDef.MinExpandedWidth - accountItemsDef.Width;
                    accountItemsDef.Width += delta;
                    mailViewerDef.Width -= delta;
                    if (Framework.Wpf.CompactControlProperties.GetDisplayMode(accountItemsElement) == Framework.Wpf.DisplayMode.Compact)
                    {
                        Framework.Wpf.CompactControlProperties.SetDisplayMode(accountItemsElement, Framework.Wpf.DisplayMode.Normal);
                    }
                }
                else
                {
                    var delta = accountItemsDef.MinWidth - accountItemsDef.Width;
                    accountItemsDef.Width += delta;
                    mailViewerDef.Width -= delta;
                    Framework.Wpf.CompactControlProperties.SetDisplayMode(accountItemsElement, Framework.Wpf.DisplayMode.Compact);
                }
            }
            else if (Framework.Wpf.CompactControlProperties.GetDisplayMode(accountItemsElement) == Framework.Wpf.DisplayMode.Compact)
            {
                Framework.Wpf.CompactControlProperties.SetDisplayMode(accountItemsElement, Framework.Wpf.DisplayMode.Normal);
            }
        }

        /// <summary>
        /// Each thumb moves the boundary between two parts and keeps their combined width. The left
        /// thumb trades width between AccountItems and MailViewer, and the right thumb between
        /// MailListView and MailViewer.
        /// </summary>
        private void ApplyThumbDeltas()
        {
            var leftThumbElement = Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.LeftThumb);
            var rightThumbElement = Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.RightThumb);

            var lDragDelta = GetThumbDragDelta(leftThumbElement);
            var rDragDelta = GetThumbDragDelta(rightThumbElement);

            // Only one thumb is handled per measure pass. A pending right-thumb delta waits while
            // the left thumb still has one.
            if (!QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.IsZero(lDragDelta))
            {
                var lDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems];
                var rDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer];

                ApplyThumbDelta(lDragDelta, Orientation.Horizontal, lDefinition, rDefinition);
                // The delta is cleared once applied, so a later measure pass does not apply the
                // same drag again.
                SetThumbDragDelta(leftThumbElement, 0);
            }
            else if (!QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.IsZero(rDragDelta))
            {
                var lDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView];
                var rDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer];

                ApplyThumbDelta(rDragDelta, Orientation.Horizontal, lDefinition, rDefinition);
                SetThumbDragDelta(rightThumbElement, 0);
            }
        }

        /// <summary>
        /// Returns null when no child carries the requested part type.
        /// </summary>
        private FrameworkElement FindFrameworkElement(HorizontalLayoutPartType layoutPart)
        {
            return Owner.Children.OfType<FrameworkElement>().FirstOrDefault(x => GetHorizontalLayoutPartType(x) == layoutPart);
        }

        public override bool TryGetLayoutPartDefinitionFromElement(DependencyObject element, out LayoutPartDefinition partDefinition)
        {
            partDefinition = null;
            var result = false;
            var partType = GetHorizontalLayoutPartType(element);
            // Elements without the attached property read the default None, and this method
            // reports false for them.
            if (partType != HorizontalLayoutPartType.None)
            {
                result = LayoutPartDefinitionsMap.TryGetValue(partType, out partDefinition);
            }
            return result;
        }

        protected override bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition, out FrameworkElement frameworkElement)
        {
            frameworkElement = null;
            var result = false;
            // The part type comes from the definition, and the element is then looked up among
            // Owner's children.
            var partType = GetHorizontalLayoutPartType(partDefinition);
            if (partType != HorizontalLayoutPartType.None)
            {
                frameworkElement = FindFrameworkElement(partType);
                result = frameworkElement != null;
            }
            return result;
        }

        public override Size MeasureOverride(Size availableSize)
        {
            // The DPI must be refreshed first, because every RoundLayoutValue call in this pass
            // divides by it.
            UpdateDpi();

            double newSizeWidth = 0;
            double newSizeHeight = 0;

            // Thumb deltas are applied before the account-list rule and the fit, so the fit can
            // rebalance whatever a drag changed.
            ApplyThumbDeltas();

            EnsureAccountItemsMinExpandedWidth();

            AdjustLayoutPartsToFit(availableSize);
            var sizeChanged = false;

            foreach (var partDefinition in LayoutPartDefinitionsMap.Values)
            {
                var partType = GetHorizontalLayoutPartType(partDefinition);
                var frameworkElement = FindFrameworkElement(partType);
                // An auto-sized dimension is measured with infinite space so the element reports
                // its natural size.
                var elementAvailableSize = new Size(partDefinition.AutoWidth ? double.PositiveInfinity : partDefinition.Width,
                                                    partDefinition.AutoHeight ? double.PositiveInfinity : partDefinition.Height);
                frameworkElement.Measure(elementAvailableSize);

                if (partDefinition.AutoWidth)
                {
                    // The cached desired size is compared to the measured one, so the definition
                    // is updated only when the measured width really changes. The default cache is
                    // an empty Size, so the first nonzero desired width counts as a change.
                    if (!QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.AreClose(GetDesiredSizeCache(partDefinition).Width, frameworkElement.DesiredSize.Width))
                    {
                        SetDesiredSizeCache(partDefinition, new Size(frameworkElement.DesiredSize.Width, GetDesiredSizeCache(partDefinition).Height));
                        partDefinition.Width = RoundLayoutValue(frameworkElement.DesiredSize.Width);
                        sizeChanged = true;
                    }
                }

                if (partDefinition.AutoHeight)
                {
                    if (!QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.AreClose(GetDesiredSizeCache(partDefinition).Height, frameworkElement.DesiredSize.Height))
                    {
                        SetDesiredSizeCache(partDefinition, new Size(GetDesiredSizeCache(partDefinition).Width, frameworkElement.DesiredSize.Height));
                        partDefinition.Height = RoundLayoutValue(frameworkElement.DesiredSize.Height);
                        sizeChanged = true;
                    }
                }

                // sizeChanged is not cleared inside the loop. Once a part has changed, every later
                // iteration refits the parts as well.
                if (sizeChanged)
                {
                    AdjustLayoutPartsToFit(availableSize);
                }
            }

            // Claims all of the finite available space. An infinite dimension reports zero
            // instead.
            newSizeWidth = double.IsPositiveInfinity(availableSize.Width) ? newSizeWidth : availableSize.Width;
            newSizeHeight = double.IsPositiveInfinity(availableSize.Height) ? newSizeHeight : availableSize.Height;

            var newSize = new Size(newSizeWidth, newSizeHeight);

            return Owner.UseLayoutRounding ? RoundLayoutSize(newSize) : newSize;
        }

        public override Size ArrangeOverride(Size finalSize)
        {
            // Part elements are made visible first, because HideForeignParts below only hides
            // children without a part type.
            EnableHorizontalParts();

            double x = 0, y = 0;

            foreach (var partDefinition in LayoutPartDefinitionsMap.Values)
            {
                var partType = GetHorizontalLayoutPartType(partDefinition);
                var frameworkElement = FindFrameworkElement(partType);

                frameworkElement.Arrange(new Rect(x, y, partDefinition.Width, partDefinition.Height));

                // The banderol moves y down by its height and does not advance x. Parts after it
                // start below it at the same x.
                if (partType == HorizontalLayoutPartType.Banderol)
                {
                    y += partDefinition.Height;
                    continue;
                }

                // A hidden part reserves only its MinWidth in the row. Its element is still
                // arranged at full width but with ZIndex 1, so it draws over the parts that
                // follow.
                if (Framework.Wpf.CompactControlProperties.GetDisplayMode(frameworkElement) != Framework.Wpf.DisplayMode.Hide)
                {
                    x += partDefinition.Width;
                }
                else
                {
                    x += partDefinition.MinWidth;
                    frameworkElement.SetValue(Panel.ZIndexProperty, 1);
                }
            }

            HideForeignParts();

            return finalSize;
        }

        private void EnableHorizontalParts()
        {
            foreach (var item in Owner.Children.OfType<UIElement>())
            {
                if (GetHorizontalLayoutPartType(item) != HorizontalLayoutPartType.None)
                {
                    item.Visibility = Visibility.Visible;
                }
            }
        }

        protected override bool IsElementFromLayout(UIElement element)
        {
            return GetHorizontalLayoutPartType(element) != HorizontalLayoutPartType.None;
        }

        /// <summary>
        /// Uses the same rules as ArrangeOverride: hidden parts count MinWidth, and a visible
        /// banderol is left out because it sits above other parts rather than beside them. Both
        /// thumbs count.
        /// </summary>
        private double CalculateTotalWidth()
        {
            var partsTotalWidth = 0.0;
            foreach (var partDefinition in LayoutPartDefinitionsMap.Values)
            {
                var partType = GetHorizontalLayoutPartType(partDefinition);
                var frameworkElement = FindFrameworkElement(partType);
                if (Framework.Wpf.CompactControlProperties.GetDisplayMode(frameworkElement) == Framework.Wpf.DisplayMode.Hide)
                {
                    partsTotalWidth += partDefinition.MinWidth;
                }
                else
                {
                    if (partType != HorizontalLayoutPartType.Banderol)
                    {
                        partsTotalWidth += partDefinition.Width;
                    }
                }
            }

            return partsTotalWidth;
        }

        /// <summary>
        /// The mail viewer absorbs spare width first, then the account list, then the mail list.
        /// Thumbs and the banderol are never resized here.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByExpandPriority()
        {
            var result = new List<LayoutPartDefinition>()
            {
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView]
            };

            return result;
        }

        /// <summary>
        /// Shrinking uses the same order as expanding, so the mail viewer gives up width first.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByShrinkPriority()
        {
            var result = new List<LayoutPartDefinition>()
            {
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView]
            };

            return result;
        }

        private void AdjustLayoutPartsToFit(Size containerSize)
        {
            AdjustLayoutPartWidthsToFit(containerSize.Width);
            AdjustLayoutPartHeightsToFit(containerSize.Height);
        }

        /// <summary>
        /// An infinite height leaves heights unchanged. Otherwise the account list and left thumb
        /// span the full height, and the other three columns get what remains under the banderol.
        /// The banderol's own height is not changed here.
        /// </summary>
        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            if (!double.IsPositiveInfinity(containerHeight))
            {
                foreach (var partDefinition in LayoutPartDefinitionsMap.Values)
                {
                    var partType = GetHorizontalLayoutPartType(partDefinition);

                    if (partType == HorizontalLayoutPartType.AccountItems || partType == HorizontalLayoutPartType.LeftThumb)
                    {
                        partDefinition.Height = containerHeight;
                        continue;
                    }

                    if (partType == HorizontalLayoutPartType.MailListView || partType == HorizontalLayoutPartType.RightThumb || partType == HorizontalLayoutPartType.MailViewer)
                    {
                        var banderol = LayoutPartDefinitionsMap[HorizontalLayoutPartType.Banderol];
                        partDefinition.Height = containerHeight - banderol.Height;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Hands the remaining gap to parts in priority order and clamps each through ApplyDelta,
        /// which also respects MinExpandedWidth for normal parts. Example: container 1000, total
        /// 1100, viewer 400 with minimum 350. The viewer takes -100 and is clamped to 350, leaving
        /// a total of 1050. The account list then takes the remaining -50.
        /// </summary>
        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            if (!double.IsPositiveInfinity(containerWidth))
            {
                var partsTotalWidth = CalculateTotalWidth();
                if (!QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.AreClose(partsTotalWidth, containerWidth))
                {
                    var parts = QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.LessThan(partsTotalWidth, containerWidth) ? GetLayoutPartDataSortedByExpandPriority() : GetLayoutPartDataSortedByShrinkPriority();
                    foreach (var partDefinition in parts)
                    {
                        var delta = containerWidth - partsTotalWidth;
                        ApplyDelta(partDefinition, Orientation.Horizontal, delta);

                        // The total is recomputed after each part, because clamping may have
                        // absorbed only part of the delta.
                        partsTotalWidth = CalculateTotalWidth();
                        if (QuareFen.Wpf.Windows.FrameworkFork.DoubleUtil.AreClose(partsTotalWidth, containerWidth))
                        {
                            break;
                        }
                    }
                }

                // The banderol always matches the combined width of the three columns beneath it,
                // even when no fit was needed.
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.Banderol].Width = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView].Width
                                                                                  + LayoutPartDefinitionsMap[HorizontalLayoutPartType.RightThumb].Width
                                                                                  + LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer].Width;
            }
        }

        /// <summary>
        /// The default None marks elements that do not belong to this layout. IsElementFromLayout
        /// and HideForeignParts rely on that.
        /// </summary>
        public static readonly DependencyProperty HorizontalLayoutPartTypeProperty = DependencyProperty.RegisterAttached("HorizontalLayoutPartType", typeof(HorizontalLayoutPartType), typeof(HorizontalLayout), new PropertyMetadata(HorizontalLayoutPartType.None));
    }
}
