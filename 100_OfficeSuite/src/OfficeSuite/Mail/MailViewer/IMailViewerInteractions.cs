/*
 * Contract for acting on the content shown in a mail viewer: highlighting matches of a regular
 * expression and translating the message between languages. The outcome of a translation is
 * reported through the three events rather than through the returned Task.
 */
using CefSharp;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Translation;
using System.Threading;

namespace OfficeSuite.Mail.MailViewer;

public interface IMailViewerInteractions
{
    public event EventHandler TranslationSuccessful;
    public event EventHandler<LanguageTranslationFailedReason> TranslationFailed;
    public event EventHandler<TranslatedContentEventArgs> TranslatedContentAvailable;
    void HighlightRegex(string regexStr);

    Task TranslateAsync(string format, string subject, string fromLanguage, string toLanguage, CancellationToken cancellationToken);

}
