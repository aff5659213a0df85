/*
 * Reads and writes win-back settings through the application settings repository, which is
 * resolved from the service locator on every access. ExpirationTime maps straight to a stored
 * value. DialogSettings and BanderolSettings each keep a PdfExtraWinBackDisplaySettings object as
 * JSON in its own string field. Their getters run inside ReadWriteAtomic and, when the field is
 * empty, store and return a default object; their setters read, change and write the settings in
 * separate calls, and a null value clears the field.
 */
using CommonServiceLocator;
using QuareFen.Serialization;
using OfficeSuite.Settings;
using PDFCommon.Serialization;
using PDFCommon.Settings;

namespace PDFCommon.Utils
{
    public class WinBackSettingsHelper
    {
        public static long ExpirationTime
        {
            get
            {
                return GetApplicationSettingsRepository().Read<IPdfExtraWinBackSettings>().ExpirationTime;
            }
            set
            {
                // Passes a callback that changes only ExpirationTime on the settings object.
                GetApplicationSettingsRepository().Write(settings => settings.ExpirationTime = value);
            }
        }

        public static PdfExtraWinBackDisplaySettings DialogSettings
        {
            get
            {
                // Set by the local callback, which ReadWriteAtomic invokes with the stored
                // settings.
                PdfExtraWinBackDisplaySettings result = null;

                void FillResult(IPdfExtraWinBackSettings settings)
                {
                    // Empty or whitespace JSON, including after a null was set, is replaced by
                    // default-constructed settings whose JSON is assigned back into the settings
                    // the callback received.
                    if (string.IsNullOrWhiteSpace(settings.DialogSettings))
                    {
                        // create default only if there is no match in DB
                        var defaultSettings = new PdfExtraWinBackDisplaySettings();

                        settings.DialogSettings = ObjectSerializer.SerializeToJson(
                        defaultSettings,
                        PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);

                        result = defaultSettings;
                    }
                    else
                    {
                        result = ObjectSerializer.DeserializeFromJson(
                        settings.DialogSettings,
                        PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);
                    }
                }

                GetApplicationSettingsRepository().ReadWriteAtomic(FillResult);

                return result;
            }
            set
            {
                var settings = GetApplicationSettingsRepository().Read<IPdfExtraWinBackSettings>();

                // A null value clears the field, so the next get creates and stores defaults
                // again.
                settings.DialogSettings =
                    value == null ?
                    null : ObjectSerializer.SerializeToJson(
                        value,
                        PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);

                GetApplicationSettingsRepository().Write(settings);
            }
        }

        public static PdfExtraWinBackDisplaySettings BanderolSettings
        {
            get
            {
                PdfExtraWinBackDisplaySettings result = null;

                void FillResult(IPdfExtraWinBackSettings settings)
                {
                    // Same pattern as DialogSettings but on the separate BanderolSettings field,
                    // so either one can be empty while the other is set.
                    if (string.IsNullOrWhiteSpace(settings.BanderolSettings))
                    {
                        // create default only if there is no match in DB
                        var defaultSettings = new PdfExtraWinBackDisplaySettings();

                        settings.BanderolSettings = ObjectSerializer.SerializeToJson(
                        defaultSettings,
                        PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);

                        result = defaultSettings;
                    }
                    else
                    {
                        result = ObjectSerializer.DeserializeFromJson(
                        settings.BanderolSettings,
                        PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);
                    }
                }

                GetApplicationSettingsRepository().ReadWriteAtomic(FillResult);

                return result;
            }
            set
            {
                var settings = GetApplicationSettingsRepository().Read<IPdfExtraWinBackSettings>();

                // Null again clears the field; the read and the write here are separate repository
                // calls, not one atomic step.
                settings.BanderolSettings =
                    value == null ?
                    null : ObjectSerializer.SerializeToJson(
                        value,
                        PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);

                GetApplicationSettingsRepository().Write(settings);
            }
        }

        static IApplicationSettingsRepository GetApplicationSettingsRepository()
        {
            return ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
        }
    }
}
