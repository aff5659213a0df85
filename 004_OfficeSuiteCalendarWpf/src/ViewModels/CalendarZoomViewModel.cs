/*
 * Turns calendar zoom on between 0.9 and 1.4, with six fixed 0.1 steps that match those bounds.
 */
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Calendar.Wpf.ViewModels
{
  public class CalendarZoomViewModel : ZoomViewModelBase
  {
    public CalendarZoomViewModel()
    {
      this.ZoomEnabled = true;
      this.ZoomMin = 0.9;
      this.ZoomMax = 1.4;
      this.ZoomSteps = new double[] { 0.9, 1.0, 1.1, 1.2, 1.3, 1.4 };
    }
  }
}
