/*
 * Event data carrying the new and previous user; the constructor rejects null for either, so
 * handlers can read both without checks.
 */
using MiraLor.Controls.Dialogs.Login.Bag;

namespace MiraLor.EventArguments;

public class UserInfoArgs : EventArgs
{
    public UserInfoArgs(User newUser, User oldUser)
    {
        NewUser = newUser ?? throw new ArgumentNullException(nameof(newUser));
        OldUser = oldUser ?? throw new ArgumentNullException(nameof(oldUser));
    }

    public User NewUser { get; }

    public User OldUser { get; }
}
