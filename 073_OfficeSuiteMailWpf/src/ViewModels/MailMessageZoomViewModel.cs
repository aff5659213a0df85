/*
 * Sets up zoom for the mail message view: zoom is on, limited to 0.5–4, with a fixed list of steps
 * whose ends match those limits.
 */
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageZoomViewModel : ZoomViewModelBase
    {
        public MailMessageZoomViewModel()
        {
            ZoomEnabled = true;
            ZoomMin = 0.5;
            ZoomMax = 4;

            ZoomSteps = new double[] { 0.5, 0.6, 0.7, 0.8, 0.9, 1,
                1.1, 1.2, 1.3, 1.4, 1.5, 1.85, 2, 2.5, 3, 3.5, 4 };
        }
    }
}
