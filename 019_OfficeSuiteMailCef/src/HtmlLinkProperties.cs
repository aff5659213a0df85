/*
 * Holds a link's text and target, and whether its text may change.
 */
namespace OfficeSuite.Mail.Cef
{
    public class HtmlLinkProperties
    {
        public string Text { get; set; }

        public string HRef { get; set; }

        public bool CanChangeText { get; set; }
    }
}
