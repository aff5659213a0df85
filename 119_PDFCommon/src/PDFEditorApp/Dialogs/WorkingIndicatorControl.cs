using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// The busy indicator that progress windows show while work runs (no part held it: plainest form, an
    /// indeterminate progress bar).
    /// </summary>
    public class WorkingIndicatorControl : ProgressBar
    {
        public WorkingIndicatorControl()
        {
            IsIndeterminate = true;
        }
    }
}
