/*
 * Event names for the user-research prompt being shown and clicked.
 */
namespace MiraLor.Utils.Analytics
{
    public static class UserResearchEvents
    {
        public const string userresearch_shown = "userresearch_shown";
        public const string userresearch_clicked = "userresearch_clicked";
    }
}
