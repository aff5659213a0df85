// Stand-in for Prism (Prism.Wpf), which no registry serves here: only the members the suite calls.
namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>What an interaction request shows: a title and a content.</summary>
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    /// <summary>A notification that the user confirms or not.</summary>
    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }

    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }
}
