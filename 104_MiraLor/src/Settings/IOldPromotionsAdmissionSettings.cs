/*
 * Promotions admission: the version for which promotions are allowed.
 */
using OfficeSuite;

namespace MiraLor.Settings
{
    public interface IOldPromotionsAdmissionSettings
    {
        string AllowForVersion { get; set; }
    }
}
