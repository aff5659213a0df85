/*
 * Organizer print view model that adds nothing to FileMenuPrintViewModel and only passes on the
 * application mode.
 */
using MiraLor;
using MiraLor.AppMode;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public class PrintViewModel : FileMenuPrintViewModel
    {
        public PrintViewModel(IApplicationModeViewModel applicationMode)
            : base(applicationMode)
        {
        }
    }
}
