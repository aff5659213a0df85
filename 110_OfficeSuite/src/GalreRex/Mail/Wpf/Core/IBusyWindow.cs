/*
 * A busy contract with a settable IsBusy flag and a read-only busy switch.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public interface IBusyWindow
    {
        bool IsBusy { get; set; }

        IBusySwitch BusySwitch { get; }
    }
}
