/*
 * Reply box at the bottom of a comment thread, built on the shared editor base with a watermark
 * text box. While no other comment is being edited, the watermark shows the new-reply prompt and
 * the box is enabled. Otherwise it shows the in-progress message and is disabled, and a click on
 * the disabled box brings that other edit into view instead. Typing registers this control as the
 * parent's current edit and shows the editing buttons; clearing the text undoes both. Getting
 * keyboard focus selects this control's thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Controls;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using System.Windows.Automation.Peers;

namespace OfficeSuite.Wpf.Controls.Comments
{
    [TemplatePart(Name = "PART_TextBox", Type = typeof(MiraLor.Controls.WatermarkTextBox))]
    public class NewReplyControl : EditCommentControlBase
    {
        static NewReplyControl()
        {
            TextBoxStyleProperty = DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(NewReplyControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NewReplyControl), new FrameworkPropertyMetadata(typeof(NewReplyControl)));
        }

        private CommentThreadViewModel ViewModel => DataContext as CommentThreadViewModel;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Temporary thread view models skip the watermark setup and text tracking.
            // watermarkTextBox then stays null, so UpdateWatermark and the mouse-press check do
            // nothing for them.
            if (DataContext is TempCommentThreadViewModel)
            {
                return;
            }

            watermarkTextBox = (MiraLor.Controls.WatermarkTextBox)GetTemplateChild("PART_TextBox");
            // Installs a TextBlock in normal font style; the type test in UpdateWatermark depends
            // on the content being a TextBlock.
            watermarkTextBox.WatermarkContent = new TextBlock { FontStyle = FontStyles.Normal };
            UpdateWatermark();

            watermarkTextBox.TextChanged += WatermarkTextBox_TextChanged;
        }

        MiraLor.Controls.WatermarkTextBox watermarkTextBox;

        public Style TextBoxStyle
        {
            get => (Style)GetValue(TextBoxStyleProperty);
            set => SetValue(TextBoxStyleProperty, value);
        }

        public static readonly DependencyProperty TextBoxStyleProperty;

        public int? ThreadId => ViewModel?.ThreadId;

        public void UpdateWatermark()
        {
            if (watermarkTextBox?.WatermarkContent is TextBlock watermarkContent)
            {
                // Disables the box only when all three hold: the box isn't focused, the parent
                // reports an edit in progress, and that edit is not a reply started on this Id.
                // For example, editing another comment with StartEditReplayThreadId empty disables
                // it, while StartEditReplayThreadId equal to Id keeps it enabled.
                if (!watermarkTextBox.IsKeyboardFocused && ThreadedComments.IsEditingComment &&
                    !(ThreadedComments.StartEditReplayThreadId.HasValue &&
                      ThreadedComments.StartEditReplayThreadId == Id))
                {
                    watermarkContent.Text = SharedStrings.ThreadedComments_AnotherCommentInProgress;
                    watermarkTextBox.IsEnabled = false;
                }
                else
                {
                    watermarkContent.Text = SharedStrings.ThreadedComments_NewReplyWatermark;
                    watermarkTextBox.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Prefers selecting through the thread view model; without one it sets the parent
        /// control's SelectedThreadId directly. Both paths use Id, not ThreadId.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (ViewModel?.ThreadedCommentsVM != null)
            {
                ViewModel.ThreadedCommentsVM.SelectComment(Id);
            }
            else
            {
                ThreadedComments.SelectedThreadId = Id;
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // MS-13198: Focus Thread Reply if field is clicked and watermark text box is disabled
            if (watermarkTextBox != null && !watermarkTextBox.IsEnabled)
            {
                // The press position is taken in the text box's own coordinates and tested against
                // its bounds, from (0,0) to its actual width and height; a hit is swallowed and
                // redirected to the current edit.
                var pos = e.GetPosition(watermarkTextBox);
                var r = new Rect(0, 0, watermarkTextBox.ActualWidth,
                    watermarkTextBox.ActualHeight);

                if (r.Contains(pos))
                {
                    ThreadedComments?.FocusAndHighlightCurrentlyEditedComment();
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewMouseDown(e);
        }

        void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Null or empty text counts as no text: this control stops being the current edit and
            // the buttons collapse.
            var hasText = !string.IsNullOrEmpty(watermarkTextBox.Text);
            ThreadedComments.CurrentlyEditedComment = hasText ? this : null;

            editingButtons.Visibility = hasText ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
