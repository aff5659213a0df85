/*
 * Rate-us state for PDF Extra: a do-not-show version and date, plus counts of opened, saved and
 * converted documents.
 */
using System;

namespace MiraLor.Settings;

public interface IOldPdfExtraRateUsSettings
{
    string DoNotShowVersion { get; set; }
    DateTime DoNotShowBeforeDate { get; set; }
    int OpenedDocuments { get; set; }
    int SavedDocuments { get; set; }
    int ConvertedDocuments { get; set; }
}
