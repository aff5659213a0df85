using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Wpf.Controls.Comments
{
    /// <summary>
    /// Displays the name of an author.
    /// </summary>
    public class AuthorNameLabel : Label
    {
        static AuthorNameLabel()
        {
            // Makes the theme look up a style keyed to this type rather than Label's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AuthorNameLabel),
                new FrameworkPropertyMetadata(typeof(AuthorNameLabel)));
        }
    }
}
