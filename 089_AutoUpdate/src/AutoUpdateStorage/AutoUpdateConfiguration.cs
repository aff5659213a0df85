/*
 * Creates one shared settings object on the first read of Settings, backed by the JSON file at the
 * module settings path, and disposes it on the first call to Dispose.
 */
using AutoUpdate.AutoUpdateStorage.Settings;
using QuareFen.Configuration;
using MiraLor.Logging;
using MiraLor;
using System;

namespace AutoUpdate.AutoUpdateStorage;

public static class AutoUpdateConfiguration
{
    private static bool moduleInitialized = false;
    private static IJsonSettings<IAutoUpdaterSettings> settings;
    private static bool disposed;

    public static IJsonSettings<IAutoUpdaterSettings> Settings
    {
        get
        {
            if (!moduleInitialized)
            {
                settings = new AutoUpdateJsonSettings(new Logger(), RenriNia.JsonModuleSettingsPath);
                moduleInitialized = true;
            }

            return settings;
        }
    }

    public static void Dispose()
    {
        if (!disposed)
        {
            // The flag is set before disposing, so later calls do nothing; if Settings was never
            // read, settings is null and the ?. skips disposal.
            disposed = true;

            ((IDisposable)settings)?.Dispose();
        }
    }
}
