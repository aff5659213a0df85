/*
 * Activities window service whose behavior comes wholly from the generic base class.
 */
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class ActivitiesWindowService : WindowServiceBase<ActivitiesWindow>, IActivitiesWindowService
    {
    }
}
