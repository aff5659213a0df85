/*
 * Full-screen window with a settable TitleBar element that its template is expected to show in a
 * ContentPresenter named PART_TitleBarPresenter.
 */
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    [TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(System.Windows.Controls.ContentPresenter))]
    public class TitleBarFullScreenWindow : MiraLor.FullScreenWindowBase
    {
        public TitleBarFullScreenWindow()
        {
            // FindResource throws if no resource with the key TitleBarFullScreenWindowStyle can be
            // found.
            Style = (Style)FindResource("TitleBarFullScreenWindowStyle");
        }

        public FrameworkElement TitleBar
        {
            get { return (FrameworkElement)GetValue(TitleBarProperty); }
            set { SetValue(TitleBarProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so TitleBar defaults to null.
        /// </summary>
        public static readonly DependencyProperty TitleBarProperty =
            DependencyProperty.Register("TitleBar", typeof(FrameworkElement), typeof(TitleBarFullScreenWindow));
    }
}
