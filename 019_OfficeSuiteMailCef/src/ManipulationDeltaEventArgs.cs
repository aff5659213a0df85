/*
 * Event data carrying a WPF manipulation delta, which may be null.
 */
using System.Windows.Input;

namespace OfficeSuite.Mail.Cef;

public class ManipulationDeltaEventArgs : EventArgs
{
	public ManipulationDelta? ManipulationDelta { get; set; }
}
