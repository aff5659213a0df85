/*
 * Holds a settable busy switch that is used to enter the busy state.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public interface IBusyStateController
    {
        IBusySwitch BusySwitch { get; set; }
    }
}
