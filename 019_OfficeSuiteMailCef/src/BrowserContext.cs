namespace OfficeSuite.Mail.Cef;

/// <summary>
/// Represents the browser possible context.
/// </summary>
public class BrowserContext : IBrowserContext
{
	/// <summary>
	/// Gets or sets the zoom level.
	/// </summary>
	/// <value>Zoom level value.</value>
	public double ZoomLevel { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether zoom is enabled.
	/// </summary>
	/// <value>True if zoom is enabled; otherwise, false.</value>
	public bool ZoomEnabled { get; set; }
}
