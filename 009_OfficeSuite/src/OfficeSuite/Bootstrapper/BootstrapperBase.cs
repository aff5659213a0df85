using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace OfficeSuite.Bootstrapper;

/// <summary>
/// Base class for managing application startup, including splash screen display, multi-instance detection, and
/// profiling integration for OfficeSuite.
/// </summary>
/// <remarks>This class provides a standardized workflow for launching the OfficeSuite application, handling
/// scenarios such as embedded host environments, disabling the splash screen via configuration, and ensuring only
/// required profiling features are enabled. It is intended to be subclassed for platform-specific startup logic.
/// Methods that interact with the user interface or perform application startup are abstract and must be implemented by
/// the derived class.</remarks>
public abstract class BootstrapperBase
{
    /// <summary>
    /// Stays zero unless IsAnotherProcessInstanceRunning hands back a handle, so CloseProcessMutex
    /// can tell whether there is anything to close.
    /// </summary>
    private nint processMutexHandle = IntPtr.Zero;

    /// <summary>
    /// Gets the unique identifier for the main thread in the current application context.
    /// </summary>
    /// <remarks>The value of MainThreadId can be used to determine whether code is executing on the main
    /// thread, which is often important for thread-safety and UI interactions in multi-threaded applications.</remarks>
    protected int MainThreadId { get; private set; }

    /// <summary>
    /// Runs the main application logic, handling multi-instance detection, splash screen display, and startup
    /// preparation as needed.
    /// </summary>
    /// <remarks>This method coordinates application startup, including checking for existing process
    /// instances, displaying the splash screen under appropriate conditions, and invoking pre-application run hooks.
    /// Cleanup actions are always performed on exit, regardless of startup success.</remarks>
    public void Run()
    {
        // Recorded before anything else so that VerifyAccess, reached through OnLoadingCompleted,
        // compares against the thread that entered Run.
        MainThreadId = Thread.CurrentThread.ManagedThreadId;
        try
        {
            // The mutex check runs first, even when startup is later cancelled, because the
            // finally block closes whatever handle it returned.
            var isAnotherProcessInstanceRunning = IsAnotherProcessInstanceRunning(ProcessMutexName, out processMutexHandle);
            var isEmbeddedTab = IsEmbeddedTab();

            // An embedded tab takes on the host's per-monitor DPI awareness before any window, the
            // splash screen included, is created on this thread.
            if (isEmbeddedTab)
                UseTheHostsDpiAwareness();

            // The splash screen is skipped for a second instance, for an embedded tab, and when
            // the marker file exists. The cheaper checks come first, so the file system is only
            // touched when both are false.
            if (!isAnotherProcessInstanceRunning
                && !isEmbeddedTab
                && !IsSplashScreenDisabledByConfiguration())
            {
                ShowSplashScreen();
            }

            // Profiling and RunApp happen only if the hook agrees. A derived class can see that
            // another instance is running and return false to stop here.
            var isApplicationRun = OnBeforeApplicationRun(isAnotherProcessInstanceRunning);
            if (isApplicationRun)
            {
                // Recording starts just before RunApp so that the JIT work of the application
                // itself is captured in the profile.
                StartMCJProfile();
                RunApp();
            }
        }
        finally
        {
            // Runs even when startup throws or is cancelled, so the process mutex handle is always
            // released.
            OnExit();
        }
    }

    /// <summary>
    /// Derived classes call this once the main UI is ready. It must run on the thread that called
    /// Run, otherwise it throws.
    /// </summary>
    protected void OnLoadingCompleted()
    {
        VerifyAccess();
        HideSplashScreen();
    }

    /// <summary>
    /// Performs cleanup actions when the process or context is exiting.
    /// </summary>
    /// <remarks>This method is called at the end of <see cref="Run"/>. Override this method in a
    /// derived class to add custom cleanup logic, but be sure to call the base method to ensure all necessary resources
    /// are released.</remarks>
    protected virtual void OnExit()
    {
        // Overrides must keep this base call, or the process mutex handle is never closed.
        CloseProcessMutex();
    }

    /// <summary>
    /// Called before the application is run to allow custom pre-launch logic to be executed.
    /// </summary>
    /// <remarks>Override this method to implement actions that should occur immediately before the
    /// application starts, such as configuration checks or environment setup. The method is invoked automatically
    /// during the application startup sequence.</remarks>
    /// <param name="isAnotherProcessInstanceRunning">Indicates whether another instance of the application process is currently running.</param>
    /// <returns>true if the application should proceed with startup; otherwise, false to prevent the application from
    /// running.</returns>
    protected virtual bool OnBeforeApplicationRun(bool isAnotherProcessInstanceRunning)
    {
        // The default lets startup continue even when another instance is already running.
        return true;
    }

    /// <summary>
    /// Determines whether another instance of the process is running, using the specified mutex name.
    /// </summary>
    /// <param name="str">The name of the mutex that identifies the process instance.</param>
    /// <param name="mutexHandle">When this method returns, contains the handle to the mutex associated with the process, if any; otherwise,
    /// returns nint.Zero.</param>
    /// <returns>true if another process instance is currently running; otherwise, false.</returns>
    protected abstract bool IsAnotherProcessInstanceRunning(string str, out nint mutexHandle);

    /// <summary>
    /// Closes the specified mutex handle and releases associated system resources.
    /// </summary>
    /// <remarks>Always ensure that the mutex handle is no longer needed before calling this method, as the
    /// handle will become invalid afterwards.</remarks>
    /// <param name="mutexHandle">The handle of the mutex to close. Cannot be equal to IntPtr.Zero.</param>
    protected abstract void CloseMutex(nint mutexHandle);

    /// <summary>
    /// Runs the main application.
    /// </summary>
    /// <remarks>This method must be implemented by the derived class to execute the core logic of the
    /// application. It is called automatically by the base class. Override this method to define the startup
    /// behavior for the application.</remarks>
    protected abstract void RunApp();

    /// <summary>
    /// Displays the splash screen to the user.
    /// </summary>
    /// <remarks>Typically called before the main application window is shown. The splash screen remains
    /// visible until the application signals that loading is complete.</remarks>
    /// <returns>An integer code indicating the result of the splash screen operation.</returns>
    protected abstract int ShowSplashScreen();

    /// <summary>
    /// Hides the splash screen if it is currently displayed.
    /// </summary>
    /// <remarks>Call this method when the main application UI is ready to be shown, or when the splash screen is no longer required.</remarks>
    /// <returns>An integer value indicating the result of the operation.</returns>
    protected abstract int HideSplashScreen();

    /// <summary>
    /// Name passed to IsAnotherProcessInstanceRunning. Each instance must return the same value for
    /// the detection to work.
    /// </summary>
    protected abstract string ProcessMutexName { get; }

    /// <summary>
    /// Throws rather than marshalling the call when used from any thread other than the one that
    /// ran Run.
    /// </summary>
    private void VerifyAccess()
    {
        if (Thread.CurrentThread.ManagedThreadId != MainThreadId)
            throw new InvalidOperationException("Calling this method from thead other than main thread is not allowed");
    }

    private void StartMCJProfile()
    {
        MultiCoreJIT.StartStartupProfileRecording();
    }

    private void CloseProcessMutex()
    {
        // A zero handle means no mutex was returned, so there is nothing to close.
        if (processMutexHandle != IntPtr.Zero) 
            CloseMutex(processMutexHandle);
    }

    /// <summary>
    /// Configures the current thread to use per-monitor DPI awareness for high-resolution display support.
    /// </summary>
    /// <remarks>Call this method to ensure accurate DPI handling on systems with multiple monitors of
    /// differing scaling factors. This method should be invoked before performing any UI operations on the affected
    /// thread.</remarks>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void UseTheHostsDpiAwareness()
    {
        NativeMethods.UsePerMonitorDpiAwarenessOnThisThread();
    }

    /// <summary>
    /// Determines whether the splash screen has been disabled by configuration.
    /// </summary>
    /// <remarks>This method checks for the existence of a marker file rather than reading
    /// from a configuration file. The splash screen will not be displayed if the marker is present.</remarks>
    /// <returns>true if the splash screen is disabled by configuration; otherwise, false.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsSplashScreenDisabledByConfiguration()
    {
        return File.Exists(@"c:\_MS_\disable_splash_screen");
    }

    /// <summary>
    /// NoInlining keeps each of these helpers a separate method rather than merging it into Run.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsEmbeddedTab()
    {
        // we maybe get /session=<guid> for embedded tabs
        return Environment.GetCommandLineArgs()
                          .Any(argument => argument.StartsWith("/session=",
                                             StringComparison.OrdinalIgnoreCase));
    }
}
