// Stand-in for the Windows Runtime's activation arguments (Windows.ApplicationModel.Activation): the suite's
// calls only. The system does not activate the program here; a test makes the arguments it would hand on.
namespace Windows.ApplicationModel.Activation
{
    public sealed class ToastNotificationActivatedEventArgs
    {
        public ToastNotificationActivatedEventArgs(string argument) => Argument = argument;

        public string Argument { get; }
    }
}
