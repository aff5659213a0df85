/*
 * Image button that signals comments are present and opens them on click. It picks its normal and
 * active images from a shared image resource, depending on whether it stands for one comment or
 * several, and sets them again when its template is applied and whenever PointsToMultipleComments
 * changes. A click runs the ShowComments command with the control as target, then marks the
 * control checked. A nested automation peer reports the control's runtime type name as its UI
 * Automation class name.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace OfficeSuite.Wpf.Controls.Comments
{
    using QuareFen.Wpf.Controls;

    /// <summary>
    /// Represents a control for indicating the existence of comments, 
    /// and on click displaying a list of comments.
    /// </summary>
    public class CommentIndicatorControl : ImageButton
    {
        public static readonly DependencyProperty PointsToMultipleCommentsProperty =
            DependencyProperty.Register("PointsToMultipleComments", typeof(bool),
                typeof(CommentIndicatorControl), new PropertyMetadata(false, OnPointsToMultipleCommentsChanged));

        /// <summary>
        /// Binds two-way by default, so when a click sets IsChecked to true, the value flows back
        /// to a bound source without Mode=TwoWay on the binding.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool),
                typeof(CommentIndicatorControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static CommentIndicatorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommentIndicatorControl),
                new FrameworkPropertyMetadata(typeof(CommentIndicatorControl)));
        }

        public bool PointsToMultipleComments
        {
            get => (bool)GetValue(PointsToMultipleCommentsProperty);
            set => SetValue(PointsToMultipleCommentsProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetupImages();
            // Removing the handler before adding it keeps exactly one handler attached when the
            // template is applied more than once, so one click runs the command once.
            Click -= CommentIndicatorControl_Click;
            Click += CommentIndicatorControl_Click;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CommentIndicatorControlAutomationPeer(this);
        }

        private static void OnPointsToMultipleCommentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommentIndicatorControl commentIndicatorControl)
            {
                commentIndicatorControl.SetupImages();
            }
        }

        private void SetupImages()
        {
            // Example: with PointsToMultipleComments true the images are MultipleMarkUp and
            // MultipleMarkUpSelect; with false they are MarkUp and MarkUpSelect.
            Image = (PointsToMultipleComments
                ? MiraLor.ResourceManagement.ImagesResourceBase.MultipleMarkUp
                : MiraLor.ResourceManagement.ImagesResourceBase.MarkUp);
            ActiveImage = (PointsToMultipleComments
                ? MiraLor.ResourceManagement.ImagesResourceBase.MultipleMarkUpSelect
                : MiraLor.ResourceManagement.ImagesResourceBase.MarkUpSelect);
        }

        private void CommentIndicatorControl_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call skips the command when ShowComments is null, and IsChecked
            // is set to true in either case.
            MiraLor.ResourceManagement.OfficeCommandsBase.ShowComments?.Execute(null, this);
            IsChecked = true;
        }

        private class CommentIndicatorControlAutomationPeer : FrameworkElementAutomationPeer
        {
            public CommentIndicatorControlAutomationPeer(FrameworkElement owner) : base(owner)
            {
            }

            /// <summary>
            /// Uses the runtime type, so a subclass reports its own name rather than
            /// CommentIndicatorControl.
            /// </summary>
            protected override string GetClassNameCore()
            {
                return Owner.GetType().Name;
            }
        }
    }
}
