/*
 * Post and discard buttons plus a hint text for a comment editor. Commands can be handed over
 * before or after the template is applied. Each setter stores the command and, once the button
 * part exists, assigns it at once, and OnApplyTemplate reapplies the stored commands.
 * HighlightHint recolors the hint with HightlightBrush for half a second, and the hint's original
 * foreground comes back after that or whenever its visibility changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Wpf.Controls.Comments
{
    [TemplatePart(Name = "PART_PostButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_DiscardButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Hint", Type = typeof(TextBlock))]
    public class EditingButtonsControl : Control
    {
        public static readonly DependencyProperty HightlightBrushProperty;

        private Button postButton;
        private Button discardButton;
        private TextBlock hintTextBlock;
        private ICommand postCommand;
        private ICommand discardCommand;

        private Brush initialHintBrush;

        static EditingButtonsControl()
        {
            // Defaults to an orange solid brush, used only during the hint flash.
            HightlightBrushProperty = DependencyProperty.Register("HightlightBrush", typeof(Brush), typeof(EditingButtonsControl), new PropertyMetadata(new SolidColorBrush(Colors.Orange)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditingButtonsControl), new FrameworkPropertyMetadata(typeof(EditingButtonsControl)));
        }

        public Brush HightlightBrush
        {
            get => (Brush)GetValue(HightlightBrushProperty);
            set => SetValue(HightlightBrushProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            postButton = (Button)GetTemplateChild("PART_PostButton");
            discardButton = (Button)GetTemplateChild("PART_DiscardButton");
            hintTextBlock = (TextBlock)GetTemplateChild("PART_Hint");
            // Captured from the template before any highlight, so this is the color restored
            // afterwards.
            initialHintBrush = hintTextBlock.Foreground;
            hintTextBlock.IsVisibleChanged += HintTextBlock_IsVisibleChanged;
            // Reapplies commands that were set before the template existed, while the button
            // fields were still null.
            SetPostCommand(postCommand);
            SetDiscardCommand(discardCommand);
        }

        /// <summary>
        /// Assigns straight to the button once it exists. The command is always stored for
        /// OnApplyTemplate.
        /// </summary>
        public void SetPostCommand(ICommand command)
        {
            postCommand = command;
            if (postButton != null)
            {
                postButton.Command = command;
            }
            else
            {
                postCommand = command;
            }
        }

        public void SetDiscardCommand(ICommand command)
        {
            discardCommand = command;
            if (discardButton != null)
            {
                discardButton.Command = command;
            }
            else
            {
                discardCommand = command;
            }
        }

        /// <summary>
        /// The method returns at the await, so callers continue at once. After 500 ms the original
        /// brush is restored on the UI thread's context; overlapping calls each restore it on their
        /// own schedule.
        /// </summary>
        public async void HighlightHint()
        {
            if (hintTextBlock != null)
            {
                hintTextBlock.Foreground = HightlightBrush;
                await Task.Delay(500);
                hintTextBlock.Foreground = initialHintBrush;
            }
        }

        /// <summary>
        /// Resets a highlight in progress when the hint is shown or hidden, so it never reappears
        /// still highlighted.
        /// </summary>
        private void HintTextBlock_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            hintTextBlock.Foreground = initialHintBrush;
        }
    }
}
