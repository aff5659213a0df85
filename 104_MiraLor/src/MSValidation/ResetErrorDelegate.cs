/*
 * Parameterless void callback invoked to reset an error.
 */
namespace MiraLor.MSValidation
{
    public delegate void ResetErrorDelegate();
}
