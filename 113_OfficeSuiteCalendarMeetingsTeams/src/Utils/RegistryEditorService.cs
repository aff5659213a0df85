/*
 * Stores and reads values under HKEY_CURRENT_USER through an injected IRegistry, and logs each
 * step through ILogger. GetInstance gives a process-wide instance backed by CustomRegistry, which
 * is built lazily on first use. The public constructor lets a caller supply a different registry
 * instead. Writes report success as a bool, and reads fall back to default(T) on any failure.
 */
#region

using System;
using QuareFen.Core.Contracts.Interfaces;

#endregion

namespace OfficeSuite.Calendar.Meetings.Teams.Utils;

internal sealed class RegistryEditorService : IRegistryEditorService
{
    #region Private members [Lazy<RegistryEditorService> singleton]

    private static Lazy<RegistryEditorService> registryEditorService;

    private static RegistryEditorService GetOrCreateInstance(ILogger logger)
    {
        // Only the first call creates the Lazy, so the logger it captures stays in use and loggers
        // passed on later calls are ignored.
        if (registryEditorService == null)
        {
            registryEditorService = new Lazy<RegistryEditorService>(
                () => new RegistryEditorService(new CustomRegistry(), logger)
            );
        }

        // Reading Value is what runs the factory, so the CustomRegistry and the instance are
        // created on the first access, not when the Lazy is assigned.
        return registryEditorService.Value;
    }

    #endregion

    #region Singleton access

    public static RegistryEditorService GetInstance(ILogger logger)
    {
        return GetOrCreateInstance(logger);
    }

    #endregion

    #region Fields forwarding actual implementation (IRegistry and ILogger instances)

    private readonly IRegistry registry;
    private readonly ILogger logger;

    #endregion

    #region Constructor

    public RegistryEditorService(IRegistry registry, ILogger logger)
    {
        this.registry = registry;
        this.logger = logger;
    }

    #endregion

    #region IRegistryEditorService implementation forwarding the actual work to the fields

    #region Write data to HKEY_CURRENT_USER

    /// <summary>
    ///     Writes the HKEY_CURRENT_USER registry.
    /// </summary>
    /// <param name="subKey">The sub key.</param>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public bool TryWriteHKCURegistry(string subKey, string key, string value)
    {
        logger.LogInfo($"RegistryEditorService.{nameof(TryWriteHKCURegistry)}: WriteHKCURegistry {subKey} {key} {value}. {nameof(TryWriteHKCURegistry)}");

        var writeResult = false;

        // An empty or null value only raises a warning; the write still goes ahead when key and
        // subKey are both present.
        if (string.IsNullOrEmpty(value))
        {
            logger.LogWarn(
                $"RegistryEditorService.{nameof(TryWriteHKCURegistry)}: Registry value is Null or Empty. {nameof(TryWriteHKCURegistry)}");
        }

        // Key is checked before subKey, so when both are empty only the key error is logged and
        // the method returns false.
        if (string.IsNullOrEmpty(key))
        {
            logger.LogError(
                $"RegistryEditorService.{nameof(TryWriteHKCURegistry)}: Key can not be empty. {nameof(TryWriteHKCURegistry)}");
        }
        else if (string.IsNullOrEmpty(subKey))
        {
            logger.LogError(
                $"RegistryEditorService.{nameof(TryWriteHKCURegistry)}: SubKey can not be empty. {nameof(TryWriteHKCURegistry)}");
        }
        else
        {
            try
            {
                // Any exception from creating the subkey or setting the value is caught below,
                // leaving writeResult false.
                using (var registryKey = registry.CurrentUser.CreateSubKey(subKey))
                {
                    if (registryKey == null)
                    {
                        logger.LogError(
                            $"RegistryEditorService.{nameof(TryWriteHKCURegistry)}: registryKey returned null. {nameof(TryWriteHKCURegistry)}");
                    }
                    else
                    {
                        registryKey.SetValue(key, value);
                        writeResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception type name is logged here, not its message or stack.
                logger.LogError(
                    $"RegistryEditorService.{nameof(TryWriteHKCURegistry)}: {ex.GetType().Name}. {nameof(TryWriteHKCURegistry)}");
            }
        }

        return writeResult;
    }

    #endregion

    #region Read data from HKEY_CURRENT_USER

    /// <summary>
    ///     Reads the HKEY_CURRENT_USER registry value.
    /// </summary>
    /// <typeparam name="T">Type of the value we want to read from registry and cast to.</typeparam>
    /// <param name="subKey">The subKey.</param>
    /// <param name="key">the Key.</param>
    public T TryReadHKCURegistryValue<T>(string subKey, string key)
    {
        logger.LogInfo($"RegistryEditorService.{nameof(TryReadHKCURegistryValue)}: GetRegistryValue {subKey} {key}. {nameof(TryReadHKCURegistryValue)}");

        // This default is what the caller gets when the subkey or value is absent or the
        // conversion fails, for example 0 for int or null for string.
        var registryValue = default(T);

        try
        {
            using (var registryKey = registry.CurrentUser.OpenSubKey(subKey))
            {
                if (registryKey != null)
                {
                    var value = registryKey.GetValue(key);

                    if (value != null)
                    {
                        try
                        {
                            // A stored string "42" read as int converts to 42. A stored "abc"
                            // makes ChangeType throw FormatException instead of
                            // InvalidCastException, so it reaches the outer catch and still
                            // returns the default.
                            registryValue = (T)Convert.ChangeType(value, typeof(T));
                        }
                        catch (InvalidCastException ex)
                        {
                            logger.LogWarn(
                                $"RegistryEditorService.{nameof(TryReadHKCURegistryValue)}: {ex.GetType().Name}.");
                        }
                    }
                }

                // This is logged even when nothing was found, in which case it shows the default
                // value.
                logger.LogInfo(
                    $"RegistryEditorService.{nameof(TryReadHKCURegistryValue)}: Registry Value: {registryValue}. {nameof(TryReadHKCURegistryValue)}");
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        return registryValue;
    }

    #endregion

    #endregion
}
