/*
 * Templated control for the signed-out account area, with a heading, a subheading, a command and a
 * list of benefit strings. Heading and SubHeading fall back to localized shared strings, while
 * Command and Benefits start as null. The control has no logic of its own; all behaviour comes
 * from its template and bindings.
 */
using QuareFen.Localization.Resources;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Account.Views
{
    public class LoggedOutCustomControl : Control
    {
        /// <summary>
        /// The default is read from SharedStrings once, when the static field is initialized. A
        /// culture change after that does not change the default, only an explicitly set value.
        /// </summary>
        public static readonly DependencyProperty HeadingProperty =
            DependencyProperty.Register(
                nameof(Heading),
                typeof(string),
                typeof(LoggedOutCustomControl),
                new PropertyMetadata(SharedStrings.MoreBenefitsText));

        /// <summary>
        /// Like Heading, this default string is captured once at type initialization.
        /// </summary>
        public static readonly DependencyProperty SubHeadingProperty =
            DependencyProperty.Register(
                nameof(SubHeading),
                typeof(string),
                typeof(LoggedOutCustomControl),
                new PropertyMetadata(SharedStrings.ToUseItToTheFullestText));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                nameof(Command),
                typeof(ICommand),
                typeof(LoggedOutCustomControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Replacing the collection updates the bindings. Adding to the same instance is seen only
        /// if the collection itself raises change notifications.
        /// </summary>
        public static readonly DependencyProperty BenefitsProperty =
            DependencyProperty.Register(
                nameof(Benefits),
                typeof(IEnumerable<string>),
                typeof(LoggedOutCustomControl),
                new PropertyMetadata(null));

        public IEnumerable<string> Benefits
        {
            get { return (IEnumerable<string>)GetValue(BenefitsProperty); }
            set { SetValue(BenefitsProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Heading
        {
            get { return (string)GetValue(HeadingProperty); }
            set { SetValue(HeadingProperty, value); }
        }

        public string SubHeading
        {
            get { return (string)GetValue(SubHeadingProperty); }
            set { SetValue(SubHeadingProperty, value); }
        }
    }
}
