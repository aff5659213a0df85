/*
 * Code-behind for a context menu that exposes the header text and the command for its edit and
 * delete entries as dependency properties, so a host can set or bind all four values.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace OfficeSuite.Wpf.Controls.Comments
{
    /// <summary>
    /// Interaction logic for CommentContextMenu.xaml
    /// </summary>
    public partial class CommentContextMenu
    {
        /// <summary>
        /// These properties are registered without metadata, so each defaults to null and has no
        /// change callback; the wrappers below only forward to GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty EditHeaderProperty =
            DependencyProperty.Register("EditHeader", typeof(string), typeof(CommentContextMenu));

        public static readonly DependencyProperty DeleteHeaderProperty =
            DependencyProperty.Register("DeleteHeader", typeof(string), typeof(CommentContextMenu));

        public static readonly DependencyProperty EditCommandProperty =
            DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(CommentContextMenu));

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(CommentContextMenu));

        /// <summary>
        /// InitializeComponent loads the markup half of this partial class, so elements declared
        /// there exist only after this call.
        /// </summary>
        public CommentContextMenu()
        {
            InitializeComponent();
        }


        public string EditHeader
        {
            get => (string)GetValue(EditHeaderProperty);
            set => SetValue(EditHeaderProperty, value);
        }

        public string DeleteHeader
        {
            get => (string)GetValue(DeleteHeaderProperty);
            set => SetValue(DeleteHeaderProperty, value);
        }

        /// <summary>
        /// Nothing in this code invokes the command; the class only stores whatever is set or bound
        /// here.
        /// </summary>
        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }
    }
}
