/*
 * Callout services prepare a popup from typed settings for a target element and then try to show
 * it asynchronously. The info variant adds shown and closed events and asynchronous enabling.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace QuareFen.Wpf.Controls.Callouts;

public interface ICalloutService<in TCalloutSettings>
{
	void PreparePopup(TCalloutSettings settings, FrameworkElement placementTarget);

	Task TryShowPopup();

	void CloseAll();
}

public interface IInfoCalloutService : ICalloutService<InfoCalloutSettings>
{
	public event EventHandler<InfoCalloutEventArgs> PopupShown;
	public event EventHandler<InfoCalloutEventArgs> PopupClosed;

	public Task EnablePopups();
}
