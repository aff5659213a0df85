using System;

namespace MiraLor.ApplicationRestart
{
    /// <summary>
    /// An enumeration of options that can be passed to RestartByRestartManager.
    ///
    /// While an application is being restarted via this method, it must respond to requests to close down
    /// within a certain timeframe. To indicate that the application is closing down, the ApplicationManager
    /// sends it a Windows record message.
    /// 
    /// Please check <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/hh701420.aspx?f=255&amp;MSPPError=-2147217396"/>
    /// </summary>
    [Flags]
    public enum RestartOptions
    {
        /// <summary>
        /// No options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Do not restart the process if it terminates due to an application crash.
        /// </summary>
        NotOnCrash = 1 << 0,

        /// <summary>
        /// Do not restart the process if it terminates due to an application hang.
        /// </summary>
        NotOnHang = 1 << 1,

        /// <summary>
        /// Do not restart the process if it terminates due to the installation of an update
        /// and the caller is not installing an update.
        /// </summary>
        NotOnPatch = 1 << 2,

        /// <summary>
        /// Do not restart the process if it terminates due to a system restart.
        /// </summary>
        NotOnReboot = 1 << 3,

        /// <summary>
        /// Restart the process only if it terminates due to an application crash.
        /// </summary>
        OnCrash = NotOnHang | NotOnPatch | NotOnReboot,

        /// <summary>
        /// Restart the process only if it terminates due to an application hang.
        /// </summary>
        OnHang = NotOnCrash | NotOnPatch | NotOnReboot,

        /// <summary>
        /// Restart the process only if it terminates due to the installation of an update.
        /// </summary>
        OnPatch = NotOnCrash | NotOnHang | NotOnReboot,

        /// <summary>
        /// Restart the process only if it terminates due to a system restart.
        /// </summary>
        OnReboot = NotOnCrash | NotOnHang | NotOnPatch,
    }
}
