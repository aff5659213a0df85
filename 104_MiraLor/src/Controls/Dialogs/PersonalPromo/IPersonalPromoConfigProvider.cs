using OfficeSuite.TagManager.PersonalPromo;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    /// <summary>
    /// The personal promotion (its discount code and percentage) that the tag manager offers this user.
    /// </summary>
    public interface IPersonalPromoConfigProvider
    {
        PersonalPromoConfiguration GetPersonalPromoConfig();
    }
}
