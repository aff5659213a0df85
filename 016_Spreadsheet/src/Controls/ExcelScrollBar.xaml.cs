/*
 * A scroll bar that re-raises the thumb's preview mouse down and up events as its own events, with
 * this scroll bar as the sender. It also overrides preview left-button-down handling with an empty
 * body.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public class ExcelScrollBar : ScrollBar
    {
        public event MouseButtonEventHandler ThumbPreviewMouseDown;
        public event MouseButtonEventHandler ThumbPreviewMouseUp;

        /// <summary>
        /// The base implementation is not called, so ScrollBar's own handling of this event is
        /// skipped.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast gives null when the template has no PART_Track. It throws when that part is
            // not a Track.
            var track = this.GetRequiredTemplateChild<Track>("PART_Track");
            var thumb = track?.Thumb;
            if (thumb != null)
            {
                // These handlers are attached again every time a template is applied.
                thumb.PreviewMouseDown += Thumb_PreviewMouseDown;
                thumb.PreviewMouseUp += Thumb_PreviewMouseUp;
            }
        }

        private void Thumb_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ThumbPreviewMouseUp?.Invoke(this, e);
        }

        private void Thumb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ThumbPreviewMouseDown?.Invoke(this, e);
        }

        private T GetRequiredTemplateChild<T>(string childName)
            where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }
    }
}
