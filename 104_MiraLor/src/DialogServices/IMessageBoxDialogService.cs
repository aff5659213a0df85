/*
 * Message box service built on IGenericErrorService. It offers a plain overload with no result and
 * one that returns GaldeTixResult for standard buttons and an icon. A third overload takes custom
 * button captions, where the cancel and middle captions default to null. ShowErrorMessage is the
 * error variant.
 */
using System.Windows;

namespace MiraLor.DialogServices;

public interface IMessageBoxDialogService : IGenericErrorService
{
    void ShowMessageBox(string message, string title);

    GaldeTixResult ShowMessageBox(string message, string title, GaldeTixButton button, GaldeTixImage icon);

    GaldeTixResult ShowMessageBox(string message, string title, GaldeTixImage icon, string defaultButton, string cancelButton = null, string middleButton = null);

    void ShowErrorMessage(string message, string title);
}
