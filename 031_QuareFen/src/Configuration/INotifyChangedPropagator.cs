/*
 * Raises a property change, passing its NotifyChangedEventArgs through RaisePropertyChanged.
 */
namespace QuareFen.Configuration;

internal interface INotifyChangedPropagator
{
    void RaisePropertyChanged(NotifyChangedEventArgs args);
}
