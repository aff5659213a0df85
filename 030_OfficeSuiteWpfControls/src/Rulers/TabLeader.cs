/*
 * Lists tab leader styles; Notset, zero, is default and distinct from None.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
    public enum TabLeader
    {
        Notset = 0,
        None = 1,
        Dot = 2,
        Hyphen = 3,
        Underscore = 4,
        Heavy = 5,
        Middledot = 6
    }
}
