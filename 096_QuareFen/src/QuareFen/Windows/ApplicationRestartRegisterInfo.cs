namespace QuareFen.Windows;

/// <summary>
/// Data passed after application termination used by the
/// <see cref="ElranexApplicationHelper.RestartApp"/> method when registering the application for automatic restart.
/// </summary>
/// <param name="AppName">The name of the process (for example, <c>ElranexVoice.exe</c> because <see cref="ElranexApplicationHelper.RestartApp"/> may be called from one of it's plugins, those already having it's own executable)</param>
/// <param name="Arguments">Arguments to send to the executable</param>
public record ApplicationRestartRegisterInfo (string AppName, string Arguments);
