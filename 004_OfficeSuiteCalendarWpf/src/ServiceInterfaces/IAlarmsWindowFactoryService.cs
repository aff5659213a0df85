/*
 * Single-method contract that AlarmsWindowFactoryService implements to show alarms.
 */
namespace OfficeSuite.Calendar.Wpf.ServiceInterfaces
{
    public interface IAlarmsWindowFactoryService
    {
        void CreateWindow();
    }
}
