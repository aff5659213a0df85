using Microsoft.Toolkit.Uwp.Notifications;

namespace AutoUpdate.Notifications
{
    /// <summary>
    /// A button of a toast: its text, and the arguments that its click hands back to the program.
    /// </summary>
    public class ToastAction
    {
        public ToastAction(string content, string arguments)
        {
            Content = content;
            Arguments = arguments;
        }

        public string Content { get; }

        public string Arguments { get; }

        public ToastActivationType ActivationType { get; set; }
    }
}
