using MiraLor;

namespace SynchronizerApp.DialogServices
{
    /// <summary>
    /// Simple message boxes; ShowMessage returns the button the user clicked.
    /// </summary>
    public interface INotificationDialogService
    {
        void ShowInfoNotification(string message, string title);

        void ShowErrorNotification(string message, string title);

        /// <summary>
        /// The shared generic error message under the app's message title.
        /// </summary>
        void ShowGenericError();

        GaldeTixResult ShowMessage(string message, string title, GaldeTixButton button, GaldeTixImage icon);
    }
}
