/*
 * Read-only flag that reports whether a personal promo is present.
 */
namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public interface IPersonalPromoAdmission
    {
        bool HasPersonalPromo { get; }
    }
}
