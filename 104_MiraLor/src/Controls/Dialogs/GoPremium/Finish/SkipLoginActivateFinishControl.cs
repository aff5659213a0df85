/*
 * A content control that exposes a title, subtitle, image path, button background, button command
 * and button text as dependency properties, so XAML can bind, style or animate them. It holds no
 * logic of its own; each CLR property only reads or writes the dependency property registered for
 * it below.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor.Controls.Dialogs.GoPremium.Finish
{
    public class SkipLoginActivateFinishControl : ContentControl
    {
        /// <summary>
        /// Keep these wrappers as bare GetValue and SetValue calls, because XAML bindings and
        /// setters write the dependency property directly and bypass them.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string SubTitle
        {
            get { return (string)GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        /// <summary>
        /// Title, SubTitle and ButtonText are registered with an empty-string default, so reading
        /// them before they are set returns an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(SkipLoginActivateFinishControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SubTitleProperty =
            DependencyProperty.Register(nameof(SubTitle), typeof(string), typeof(SkipLoginActivateFinishControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Image, ButtonBackground and ButtonCommand are registered without metadata, so each stays
        /// null until something sets it.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register(nameof(Image), typeof(string), typeof(SkipLoginActivateFinishControl));

        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register(nameof(ButtonBackground), typeof(Brush), typeof(SkipLoginActivateFinishControl));

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(SkipLoginActivateFinishControl));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(SkipLoginActivateFinishControl), new PropertyMetadata(string.Empty));
    }
}
