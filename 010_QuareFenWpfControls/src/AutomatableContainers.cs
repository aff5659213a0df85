namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Whether the containers (drop-down panels, pickers, overlays) show their children to UI
    /// automation: on in the automation test mode of the program's configuration.
    /// </summary>
    public static class AutomatableContainers
    {
        public static bool Enabled => MiraLor.AppConfiguration.AutomationTestModeEnabled;
    }
}
