/*
 * Immutable pair of a title and subtitle describing one paid feature, both set only at
 * construction.
 */
namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    public class PaidFeature
    {
        public PaidFeature(string title, string subTitle)
        {
            Title = title;
            SubTitle = subTitle;
        }

        public string Title { get; }

        public string SubTitle { get; }
    }
}
