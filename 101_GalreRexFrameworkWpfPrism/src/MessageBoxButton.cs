using System.Windows;

namespace GalreRex.Framework.Wpf.Prism
{

    //
    // Summary:
    //     Specifies the buttons that are displayed on a message box.
    public enum MessageBoxButton
    {
        //
        // Summary:
        //     The message box displays an OK button.
        OK = 0,

        //
        // Summary:
        //     The message box displays OK and Cancel buttons.
        OKCancel = 1,

        //
        // Summary:
        //     The message box displays Yes, No, and Cancel buttons.
        YesNoCancel = 3,

        //
        // Summary:
        //     The message box displays Yes and No buttons.
        YesNo = 4,

        /// <summary>
        /// This value exists only in this library. It is meant for custom dialogs such as those
        /// from CloseableDialogAction, which uses it by default.
        /// </summary>
        AdvancedCancel = 5
    }
}
