/*
 * A section panel whose thumb drags are handed to a callback instead of resizing neighbouring
 * sections. When the base measure pass calls ApplyThumbsChanges, each thumb with a pending delta
 * larger than Epsilon passes that delta to OnApplyThumbChanges, and the delta is then reset.
 */
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Framework.Wpf.Enums;
using System.Windows;
using System;

namespace GalreRex.Framework.Wpf.Controls
{
    public class MainLayoutPanel : SectionsLayoutPanel
    {
        private static readonly DependencyProperty MainThumbIndexProperty =
            DependencyProperty.Register(
                nameof(MainThumbIndex),
                typeof(int),
                typeof(MainLayoutPanel)
            );

        public int MainThumbIndex
        {
            get => (int)GetValue(MainThumbIndexProperty);
            set => SetValue(MainThumbIndexProperty, value);
        }

        public Action<double> OnApplyThumbChanges { get; set; }

        protected override void ApplyThumbsChanges()
        {
            for (var i = 0; i < ThumbsData.Length; i++)
            {
                var thumbData = ThumbsData[i];
                if (Math.Abs(thumbData.DragDeltaChange) > Epsilon)
                {
                    OnApplyThumbChanges(thumbData.DragDeltaChange);
                    // Clearing the delta means each drag step reaches the callback once, not again
                    // on later measure passes.
                    thumbData.DragDeltaChange = 0d;
                }
            }
        }
    }
}
