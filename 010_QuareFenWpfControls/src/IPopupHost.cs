/*
 * Contract for an object opened and closed without arguments or results.
 */
namespace QuareFen.Wpf.Controls
{
    internal interface IPopupHost
    {
        void Open();

        void Close();
    }
}
