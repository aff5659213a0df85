/*
 * Update dialog outcomes: none, skip or install, where None is value zero.
 */
namespace MiraLor.DialogServices.Results
{
    public enum UpdateDialogResult
    {
        None,
        Skip,
        Install
    }
}
