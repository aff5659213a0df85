/*
 * Declares stored values for a rate-us prompt: a version string, a date and three document
 * counters. Repository extension methods are generated under IRateUsSettings.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace PDFCommon.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IRateUsSettings")]
    public interface IPdfExtraRateUsSettings : ISettings
    {
        string DoNotShowVersion { get; set; }

        DateTime DoNotShowBeforeDate { get; set; }

        int OpenedDocuments { get; set; }

        int SavedDocuments { get; set; }

        int ConvertedDocuments { get; set; }
    }
}
