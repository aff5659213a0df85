/*
 * Where validation applies: nowhere, a sidebar control, or a dialog; None is the default zero
 * value.
 */
namespace MiraLor.MSValidation
{
    public enum ValidationModes
    {
        None,
        SidebarControl,
        Dialog
    }
}
