/*
 * Lets content be opened with an IPopupHost and later closed.
 */
namespace QuareFen.Wpf.Controls
{
    internal interface IPopupAware
    {
        void Open(IPopupHost owner);

        void Close();
    }
}
