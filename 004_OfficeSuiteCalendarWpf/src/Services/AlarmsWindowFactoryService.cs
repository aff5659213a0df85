/*
 * Holds one AlarmsWindow received through its constructor. CreateWindow builds nothing new: each
 * call runs Show on that same instance.
 */
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.Windows;

namespace OfficeSuite.Calendar.Wpf.Services
{
    public class AlarmsWindowFactoryService : IAlarmsWindowFactoryService
    {
        private readonly AlarmsWindow window;

        public AlarmsWindowFactoryService(AlarmsWindow window)
        {
            this.window = window;
        }

        public void CreateWindow()
        {
            window.Show();
        }
    }
}
