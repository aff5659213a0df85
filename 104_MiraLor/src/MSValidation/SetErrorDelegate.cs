/*
 * Callback that receives an error message string to apply.
 */
namespace MiraLor.MSValidation
{
    public delegate void SetErrorDelegate(string message);
}
