/*
 * Lets an object react when a window is closing, through the closing event args.
 */
using OfficeSuite.Organizer.Wpf.EventArguments;

namespace GalreRex.Mail.Wpf.Interfaces
{
    public interface ICloseNotificatable
    {
        void OnClosing(WindowClosingEventArgs eventArgs);
    }
}
