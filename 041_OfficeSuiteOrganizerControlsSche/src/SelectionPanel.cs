/*
 * Turns one optional selection period into the highlight set of a highlight panel. Setting
 * SelectionPeriod runs a change callback: if the period passes ValidateSelectionPeriod it becomes
 * the only highlighted period, and otherwise the highlights are cleared. Segments are reported
 * only while the attached IsSelectionVisible flag on this panel is true, so a period can stay set
 * and still draw nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class SelectionPanel : HighlightPanel
    {
        public SelectionPanel(IHighlightTargetsProvider highlightTargetsProvider, IArrangeRectProvider arrangeInfoProvider, ItemContainerGenerator<DateTimeSpan, Border>.DetachedItemContainerCollection sharedDetachedItemContainers) 
            : base(highlightTargetsProvider, arrangeInfoProvider, sharedDetachedItemContainers)
        {
        }

        public static readonly DependencyProperty SelectionPeriodProperty = DependencyProperty.Register(nameof(SelectionPeriod), typeof(DateTimeSpan?), typeof(SelectionPanel), new PropertyMetadata(null, OnSelectionPeriodPropertyChanged));

        public DateTimeSpan? SelectionPeriod
        {
            get { return (DateTimeSpan?)GetValue(SelectionPeriodProperty); }
            set { SetValue(SelectionPeriodProperty, value); }
        }

        private static void OnSelectionPeriodPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectionPanel panel)
            {
                panel.OnSelectionPeriodChanged();
            }
        }

        /// <summary>
        /// Derived panels can override this to reject a period; a rejected period clears the
        /// highlight instead of keeping the previous one.
        /// </summary>
        protected virtual bool ValidateSelectionPeriod(DateTimeSpan selectionPeriod) => true;

        private void OnSelectionPeriodChanged()
        {
            var newPeriod = this.SelectionPeriod;
            if (newPeriod.HasValue && this.ValidateSelectionPeriod(newPeriod.Value))
            {
                // A one-element collection, so at most one period is ever highlighted by this
                // panel.
                HighlightPeriods = [newPeriod.Value];
            }
            else
            {
                HighlightPeriods = null;
            }
        }

        protected override IEnumerable<HighlightSegment> ActiveSegments
        { 
            get
            {
                // IsSelectionVisible defaults to false, so until it is set on this panel no
                // segments are returned whatever SelectionPeriod holds.
                return !TimePanelProperties.GetIsSelectionVisible(this) ? Enumerable.Empty<HighlightSegment>() : base.ActiveSegments;
            }
        }
    }
}
