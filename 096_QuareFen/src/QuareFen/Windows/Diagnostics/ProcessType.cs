/*
 * Enumerates the process kinds the code tells apart; Unknown is pinned to 0, so
 * default(ProcessType) reads as unidentified, and the rest count up from ApplicationLauncher at 1
 * to MailIndexer at 17.
 */
namespace QuareFen.Windows.Diagnostics;

public enum ProcessType
{
    Unknown = 0,
    ApplicationLauncher,
    Mail,
    PdfEditor,
    PdfViewer,
    Slides,
    Sheets,
    Documents,
    TelreZo,
    AutoUpdate,
    Collaboration,
    ManagementService,
    AppCenter,
    Notifier,
    DraraTorLauncher,
    PdfTabsHost,
    ElranexPhotos,
    MailIndexer
}
