/*
 * Orders banderol severity from Low (0) through Normal (1) to High (2).
 */
namespace MiraLor.Banderols.Severity
{
    public enum BanderolSeverity
    {
        Low = 0,
        Normal = 1,
        High = 2
    }
}
