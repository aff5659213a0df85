/*
 * Shows toast notifications, optionally with buttons given as content and arguments pairs, and
 * calls a handler on activation.
 */
namespace SynchronizerApp.Services;

public interface IToastNotificationsService
{
    void ShowToastNotification(string text, Action activatedHandler);

    void ShowToastNotificationWithButtons(
        string text,
        IEnumerable<(string content, string arguments)> buttonsData,
        Action activatedHandler);
}
