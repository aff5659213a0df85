/*
 * Lets a click cycle SelectedAlignment through the TabElementAlignment values from JC_LEFT up to
 * JC_CENTER_LATIN, wrapping back to JC_LEFT. A click counts only when the mouse was pressed on
 * this control before the release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using quarefen.wordbe;

namespace WordApp
{
    /// <summary>
    /// Interaction logic for TabAlignmentControl.xaml
    /// </summary>
    public partial class TabAlignmentControl : UserControl
    {
        public static readonly DependencyProperty SelectedAlignmentProperty =
            DependencyProperty.Register("SelectedAlignment", typeof(TabElementAlignment), typeof(TabAlignmentControl),
                new PropertyMetadata(TabElementAlignment.JC_LEFT));

        /// <summary>
        /// Set on press and cleared after a counted release, so a release that started elsewhere
        /// does not change the alignment.
        /// </summary>
        private bool mouseDown;

        public TabElementAlignment SelectedAlignment
        {
            get => (TabElementAlignment)GetValue(SelectedAlignmentProperty);
            set => SetValue(SelectedAlignmentProperty, value);
        }

        public TabAlignmentControl()
        {
            InitializeComponent();
        }

        private void userControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseDown)
            {
                // Steps the underlying enum value by one. Anything beyond JC_CENTER_LATIN wraps to
                // JC_LEFT.
                TabElementAlignment alignment = SelectedAlignment + 1;
                if (alignment > TabElementAlignment.JC_CENTER_LATIN)
                {
                    alignment = TabElementAlignment.JC_LEFT;
                }

                SelectedAlignment = alignment;
                mouseDown = false;
            }
        }

        private void userControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDown = true;
        }
    }
}
