using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PowerPoint
{
    /// <summary>A monitor that the slide show may run on (IViewModelFullscreen.ShowPresentationOn), from Windows' screens.</summary>
    public sealed class MonitorInfo
    {
        private MonitorInfo(System.Windows.Forms.Screen screen)
        {
            Name = screen.DeviceName;
            IsPrimary = screen.Primary;
            Bounds = new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
        }

        /// <summary>The monitors connected now.</summary>
        public static IEnumerable<MonitorInfo> All => System.Windows.Forms.Screen.AllScreens.Select(screen => new MonitorInfo(screen)).ToList();

        public string Name { get; }

        public bool IsPrimary { get; }

        /// <summary>The monitor's place on the desktop, in its pixels.</summary>
        public Rect Bounds { get; }

        public override bool Equals(object obj) => obj is MonitorInfo other && other.Name == Name;

        public override int GetHashCode() => Name.GetHashCode();

        public override string ToString() => Name;
    }
}
