/*
 * Lists the states of a mail message translation, from its start to the content shown.
 */
namespace OfficeSuite.Organizer.Wpf.Translation
{
    public enum MailMessageTranslationEventStatus
    {
        None,
        TranslatedContentShown,
        OriginalContentShown,
        TranslationStarting,
        TranslationFinished
    }
}
