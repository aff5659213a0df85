namespace QuareFen.Wpf.InteractionRequest
{
    /// <summary>What an interaction request shows: a title and a text.</summary>
    public class Notification
    {
        public Notification()
        {
        }

        public Notification(string title, string content)
        {
            Title = title;
            Content = content;
        }

        public string Title { get; set; }

        public string Content { get; set; }
    }
}
