namespace QuareFen.Authorization.Responses
{
    /// <summary>
    /// The texts of the page that the loopback listener sends to the browser after a sign-in:
    /// ReponseTemplate is a composite format string ({0} title, {1} heading, {2} text, {3} button
    /// label, {4} button target); the success or error heading and text fill it.
    /// </summary>
    public class HttpServerResponseMessageTemplates
    {
        public string ProviderName { get; set; }

        public string Title { get; set; }

        public string ReponseTemplate { get; set; }

        public string SuccessHeading { get; set; }

        public string SuccessText { get; set; }

        public string ErrorHeading { get; set; }

        public string ErrorText { get; set; }

        public string ButtonText { get; set; }

        public string ButtonProtocolUri { get; set; }
    }
}
