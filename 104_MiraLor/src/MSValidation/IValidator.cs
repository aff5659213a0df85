/*
 * Single validation entry point that runs validation and returns its outcome as a bool.
 */
namespace MiraLor.MSValidation
{
    public interface IValidator
    {
        bool Validate();
    }
}
