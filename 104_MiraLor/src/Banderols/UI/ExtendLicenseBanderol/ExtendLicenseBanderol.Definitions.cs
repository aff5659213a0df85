/*
 * Three severity levels, Low, Normal and High, with the underlying values 0, 1 and 2.
 */
namespace MiraLor.Banderols.UI.ExtendLicenseBanderol
{
    public enum ExtendLicenseBanderolSeverity
    {
        Low,
        Normal,
        High
    }
}
