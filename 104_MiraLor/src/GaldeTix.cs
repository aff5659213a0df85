using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using OfficeSuite.Localization;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using DialogImage = QuareFen.Wpf.Dialogs.MessageBoxImage;
using PrismMessageBoxButton = GalreRex.Framework.Wpf.Prism.MessageBoxButton;
using PrismMessageBoxImage = GalreRex.Framework.Wpf.Prism.MessageBoxImage;
using PrismMessageBoxResult = GalreRex.Framework.Wpf.Prism.MessageBoxResult;

namespace MiraLor
{
    /// <summary>The buttons of a GaldeTix box; the first four have the values of the system's message box buttons.</summary>
    public enum GaldeTixButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
        Ok = OK,
        OkCancel = OKCancel,
        YesCancel = 6,
        RetryCancel = 7,
        RetryClose = 8,
        Close = 9,
        ConfirmCancel = 10,
        ReadOnlyCancel = 11,
        SaveACopyCancel = 12
    }

    /// <summary>The icon of a GaldeTix box (the values of the system's message box icons).</summary>
    public enum GaldeTixImage
    {
        None = 0,
        Done = 1,
        Error = 16,
        Hand = Error,
        Stop = Error,
        Question = 32,
        Exclamation = 48,
        Warning = Exclamation,
        Asterisk = 64,
        Information = Asterisk
    }

    /// <summary>
    /// The button that closed a GaldeTix box; Empty when it was closed otherwise. The boxes with
    /// labels of their own answer DefaultButton, MiddleButton or CancelButton (Details).
    /// </summary>
    public enum GaldeTixResult
    {
        Empty = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        No2 = 8,
        Retry = 9,
        Confirm = 10,
        ReadOnly = 11,
        SaveACopy = 12,
        DefaultButton = 13,
        CancelButton = 14,
        Details = CancelButton,
        MiddleButton = 15
    }

    /// <summary>
    /// The suite's message box: a text, a caption, an icon and the buttons that GaldeTixButton
    /// names or that the caller labels; Show returns the button clicked.
    /// </summary>
    public class GaldeTix : MessageBoxDialog
    {
        private readonly List<KeyValuePair<string, object>> buttons;

        public GaldeTix(string text, string caption, GaldeTixButton button, GaldeTixImage image)
            : this(text, caption, image, GetButtons(button))
        {
        }

        protected GaldeTix(string text, string caption, GaldeTixImage image, List<KeyValuePair<string, object>> buttons)
        {
            this.buttons = buttons;
            Text = text;
            Title = caption ?? string.Empty;
            MessageBoxImage = image switch
            {
                GaldeTixImage.Error => DialogImage.Error,
                GaldeTixImage.Question => DialogImage.Question,
                GaldeTixImage.Warning => DialogImage.Warning,
                GaldeTixImage.Information or GaldeTixImage.Done => DialogImage.Information,
                _ => DialogImage.None
            };
            Result = GaldeTixResult.Empty;
        }

        public static GaldeTixResult Show(string text) => Show(null, text, string.Empty, GaldeTixButton.OK, GaldeTixImage.None);

        public static GaldeTixResult Show(string text, string caption) => Show(null, text, caption, GaldeTixButton.OK, GaldeTixImage.None);

        public static GaldeTixResult Show(string text, string caption, GaldeTixButton button) => Show(null, text, caption, button, GaldeTixImage.None);

        public static GaldeTixResult Show(string text, string caption, GaldeTixButton button, GaldeTixImage image) => Show(null, text, caption, button, image);

        /// <summary>The dialog id names the box for UI automation.</summary>
        public static GaldeTixResult Show(string text, string caption, GaldeTixButton button, GaldeTixImage image, string dialogId)
        {
            var box = new GaldeTix(text, caption, button, image);
            if (dialogId != null)
            {
                AutomationProperties.SetAutomationId(box, dialogId);
            }

            return ShowBox(box, null);
        }

        public static GaldeTixResult Show(Window owner, string text, string caption, GaldeTixButton button, GaldeTixImage image) =>
            ShowBox(new GaldeTix(text, caption, button, image), owner);

        /// <summary>The image stands in place of the icon that GaldeTixImage names.</summary>
        public static GaldeTixResult Show(Window owner, string text, string caption, ImageSource image, GaldeTixButton button, GaldeTixImage icon)
        {
            var box = new GaldeTix(text, caption, button, icon);
            box.SetIcon(image);
            return ShowBox(box, owner);
        }

        public static GaldeTixResult Show(string text, string caption, string defaultButton, string cancelButton) =>
            Show(null, text, caption, GaldeTixImage.None, defaultButton, cancelButton, null);

        public static GaldeTixResult Show(string text, string caption, string defaultButton, string cancelButton, string middleButton) =>
            Show(null, text, caption, GaldeTixImage.None, defaultButton, cancelButton, middleButton);

        public static GaldeTixResult Show(string text, string caption, GaldeTixImage image, string defaultButton, string cancelButton) =>
            Show(null, text, caption, image, defaultButton, cancelButton, null);

        public static GaldeTixResult Show(string text, string caption, GaldeTixImage image, string defaultButton, string cancelButton, string middleButton) =>
            Show(null, text, caption, image, defaultButton, cancelButton, middleButton);

        /// <summary>A box whose buttons carry the labels given, in the order default, middle, cancel; a null label is left out.</summary>
        public static GaldeTixResult Show(Window owner, string text, string caption, GaldeTixImage image, string defaultButton, string cancelButton, string middleButton)
        {
            var labelled = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(defaultButton, GaldeTixResult.DefaultButton),
                new KeyValuePair<string, object>(middleButton, GaldeTixResult.MiddleButton),
                new KeyValuePair<string, object>(cancelButton, GaldeTixResult.CancelButton)
            };
            return ShowBox(new GaldeTix(text, caption, image, labelled), owner);
        }

        /// <summary>The box for the message-box contract of the Prism framework, whose button values are GaldeTixButton's.</summary>
        public static PrismMessageBoxResult Show(string text, string caption, PrismMessageBoxButton button, PrismMessageBoxImage image) =>
            Show(null, text, caption, button, image);

        public static PrismMessageBoxResult Show(Window owner, string text, string caption, PrismMessageBoxButton button, PrismMessageBoxImage image)
        {
            GaldeTixResult result = Show(owner, text, caption, (GaldeTixButton)button, (GaldeTixImage)image);
            return result switch
            {
                GaldeTixResult.OK => PrismMessageBoxResult.OK,
                GaldeTixResult.Cancel => PrismMessageBoxResult.Cancel,
                GaldeTixResult.Yes => PrismMessageBoxResult.Yes,
                GaldeTixResult.No => PrismMessageBoxResult.No,
                _ => PrismMessageBoxResult.None
            };
        }

        public override object GetResult() => Result;

        protected override IEnumerable<KeyValuePair<string, object>> GetButtons() => buttons;

        private static GaldeTixResult ShowBox(GaldeTix box, Window owner)
        {
            owner ??= Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);
            if (owner != null && owner.IsVisible)
            {
                box.Owner = owner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            box.ShowDialog();
            return (GaldeTixResult)box.Result;
        }

        private void SetIcon(ImageSource image)
        {
            if (image != null && ((DockPanel)Content).Children.OfType<MessageBoxControl>().FirstOrDefault() is MessageBoxControl control)
            {
                control.Children.OfType<Image>().First().Source = image;
            }
        }

        private static List<KeyValuePair<string, object>> GetButtons(GaldeTixButton button)
        {
            var buttons = new List<KeyValuePair<string, object>>();
            void Add(string label, GaldeTixResult result) => buttons.Add(new KeyValuePair<string, object>(label, result));

            switch (button)
            {
                case GaldeTixButton.OKCancel:
                    Add(SharedStrings.GeneralDialog_OK, GaldeTixResult.OK);
                    Add(SharedStrings.GeneralDialog_Cancel, GaldeTixResult.Cancel);
                    break;
                case GaldeTixButton.YesNo:
                case GaldeTixButton.YesNoCancel:
                    Add(SharedStrings.GeneralDialog_Yes, GaldeTixResult.Yes);
                    Add(SharedStrings.GeneralDialog_No, GaldeTixResult.No);
                    if (button == GaldeTixButton.YesNoCancel)
                    {
                        Add(SharedStrings.GeneralDialog_Cancel, GaldeTixResult.Cancel);
                    }

                    break;
                case GaldeTixButton.YesCancel:
                    Add(SharedStrings.GeneralDialog_Yes, GaldeTixResult.Yes);
                    Add(SharedStrings.GeneralDialog_Cancel, GaldeTixResult.Cancel);
                    break;
                case GaldeTixButton.RetryCancel:
                case GaldeTixButton.RetryClose:
                    Add(SharedStrings.GeneralDialog_Retry, GaldeTixResult.Retry);
                    Add(button == GaldeTixButton.RetryCancel ? SharedStrings.GeneralDialog_Cancel : LocalizersRegistry.Localize("GeneralDialog_Close"), GaldeTixResult.Cancel);
                    break;
                case GaldeTixButton.Close:
                    Add(LocalizersRegistry.Localize("GeneralDialog_Close"), GaldeTixResult.Cancel);
                    break;
                case GaldeTixButton.ConfirmCancel:
                    Add(LocalizersRegistry.Localize("GeneralDialog_Confirm"), GaldeTixResult.Confirm);
                    Add(SharedStrings.GeneralDialog_Cancel, GaldeTixResult.Cancel);
                    break;
                case GaldeTixButton.ReadOnlyCancel:
                    Add(LocalizersRegistry.Localize("GeneralDialog_ReadOnly"), GaldeTixResult.ReadOnly);
                    Add(SharedStrings.GeneralDialog_Cancel, GaldeTixResult.Cancel);
                    break;
                case GaldeTixButton.SaveACopyCancel:
                    Add(LocalizersRegistry.Localize("GeneralDialog_SaveACopy"), GaldeTixResult.SaveACopy);
                    Add(SharedStrings.GeneralDialog_Cancel, GaldeTixResult.Cancel);
                    break;
                default:
                    Add(SharedStrings.GeneralDialog_OK, GaldeTixResult.OK);
                    break;
            }

            return buttons;
        }
    }
}
