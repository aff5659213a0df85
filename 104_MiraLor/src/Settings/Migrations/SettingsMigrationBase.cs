/*
 * Base class for settings migrations: subclasses implement Execute and can use the helpers for
 * failure logging and BinaryFormatter round trips.
 */
#nullable enable
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Logging;
using QuareFen.Telemetry;
using OfficeSuite.Settings.Migrations;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace MiraLor.Settings.Migrations
{
    public abstract class SettingsMigrationBase : ISettingsMigration
    {
        public abstract void Execute(ISettingsRepository settingsRepository);

        /// <summary>
        /// Catches any exception from action and does not rethrow, so the caller continues; it logs
        /// the exception under the subclass's type name and sends it to telemetry. The compiler
        /// fills actionDescription with the argument's source text, such as "() =&gt; Step(repo)".
        /// </summary>
        protected void RunSafelyAndLogOnFail(Action action, [CallerArgumentExpression("action")] string? actionDescription = null)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                string s = e.ToString();
                string text = GetType().Name;
                Log.WriteError(text, $"Action execution failed with error: {s}");
                MsTelemetry.SendMessage("SettingsMigration failed on step:" + actionDescription + ", Exception:" + s);
            }
        }

        protected static byte[] SerializeToBinary(object obj)
        {
            using MemoryStream memoryStream = new MemoryStream(1000);
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, obj);
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Null or empty bytes return default(T) without deserializing. Otherwise the cast throws
        /// InvalidCastException if the stored object is not a T.
        /// </summary>
        public static T? DeserializeFromBinary<T>(byte[] bytes)
        {
            T? result = default(T);
            if (bytes != null && bytes.Length != 0)
            {
                using MemoryStream memoryStream = new MemoryStream(bytes);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                result = (T)binaryFormatter.Deserialize(memoryStream);
            }
            return result;
        }
    }
}
