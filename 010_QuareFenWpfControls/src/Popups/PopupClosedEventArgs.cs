/*
 * Holds a settable IsGraceful flag for popup-closed notifications; it defaults to false.
 */
namespace QuareFen.Wpf.Controls.Popups
{
    public class PopupClosedEventArgs
    {
        public bool IsGraceful { get; set; }

        public PopupClosedEventArgs()
        {

        }
    }
}
