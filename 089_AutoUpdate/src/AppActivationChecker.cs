/*
 * Picks which running process of a product set to bring forward. GetRunningOfficeSuiteApps filters
 * all system processes by name against the given list, GetAppsWithMaximazedWindow keeps those
 * whose main window is not minimized, and GetAppToActivate prefers a non-minimized one named
 * defaultApp.
 */
using MiraLor.Utils;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace AutoUpdate;

public class AppActivationChecker
{
    public static Process GetAppToActivate(IEnumerable<Process> runningApps, string defaultApp)
    {
        var appsWithMaximazedWindow = GetAppsWithMaximazedWindow(runningApps);

        Process app = null;
        
        if (appsWithMaximazedWindow.Count > 0)
        {
            app = appsWithMaximazedWindow.FirstOrDefault(app => app.ProcessName == defaultApp);
        }

        // With no non-minimized match, this falls back to the first running process; First()
        // throws if runningApps is empty.
        app ??= runningApps.First();

        return app;
    }

    public static List<Process> GetAppsWithMaximazedWindow(IEnumerable<Process> runningApps)
    {
        var appsWithMaximazedWindow = new List<Process>();

        foreach (var runningApp in runningApps)
        {
            // Keeps every process not reported as iconic, so restored windows pass as well as
            // maximized ones.
            if (!ApplicationUtils.IsIconic(runningApp.MainWindowHandle))
            {
                appsWithMaximazedWindow.Add(runningApp);
            }
        }

        return appsWithMaximazedWindow;
    }

    public static IEnumerable<Process> GetRunningOfficeSuiteApps(IEnumerable<string> productApps)
    {
        List<Process> appsList = new List<Process>();
        Process[] processes = Process.GetProcesses();
        foreach (Process p in processes)
        {
            // ProcessName carries no file extension, so list entries must be bare names.
            if (productApps.Contains(p.ProcessName))
            {
                appsList.Add(p);
            }
        }
        return appsList;
    }

}
