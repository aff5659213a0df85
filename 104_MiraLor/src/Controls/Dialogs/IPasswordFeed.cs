/*
 * Provides GetPassword to read a password string and a parameterless Clear method.
 */
namespace MiraLor.Controls.Dialogs
{
    public interface IPasswordFeed
    {
        string GetPassword();

        void Clear();
    }
}
