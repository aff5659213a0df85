/*
 * Kinds of one-step feature entries, each with an explicit numeric value.
 */
namespace MiraLor.Controls.Dialogs.OneStep
{
    public enum OneStepFeatureType
    {
        Info = 0,
        Image = 1,
        UwpOSSupport = 2,
        Separator = 3,
        WpfOSSupport = 4
    }
}
