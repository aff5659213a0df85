/*
 * Extends the WPF `TextBox` with three bindable properties: two image resource keys and an
 * `ICommand`. Nothing in this class reads them, so any use of them comes from the style applied
 * under the key set in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    public class TextBoxWithCommand : TextBox
    {
        /// <summary>
        /// Registered without metadata, so all three properties default to null until a style or
        /// binding sets them.
        /// </summary>
        public static readonly DependencyProperty DefaultImageKeyProperty =
            DependencyProperty.Register(nameof(DefaultImageKey), typeof(string), typeof(TextBoxWithCommand));
        public static readonly DependencyProperty ActiveImageKeyProperty =
            DependencyProperty.Register(nameof(ActiveImageKey), typeof(string), typeof(TextBoxWithCommand));
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(TextBoxWithCommand));


        public TextBoxWithCommand()
        {
            // A string key rather than the type means the default style must be declared under
            // exactly this key. If it is missing, the control gets no template from its default
            // style.
            DefaultStyleKey = "TextBoxWithCommand";
        }


        public string DefaultImageKey
        {
            get => (string)GetValue(DefaultImageKeyProperty);

            set => SetValue(DefaultImageKeyProperty, value);
        }

        public string ActiveImageKey
        {
            get => (string)GetValue(ActiveImageKeyProperty);

            set => SetValue(ActiveImageKeyProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);

            set => SetValue(CommandProperty, value);
        }
    }
}
