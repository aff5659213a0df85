/*
 * Immutable account-and-key pair naming a cloud file, compared by value on both non-null strings.
 */
using System;

namespace MiraLor.Cloud;

public class FileId
{
    public FileId(string account, string key)
    {
        if (account == null)
        {
            throw new ArgumentNullException(nameof(account));
        }

        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        Account = account;
        Key = key;
    }

    public string Account { get; }

    public string Key { get; }

    public override bool Equals(object obj)
    {
        var other = obj as FileId;

        if (other != null && Account == other.Account && Key == other.Key)
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // XOR of both hashes, so an identical account and key hash to 0, and swapped values give
        // the same hash.
        return Account.GetHashCode() ^ Key.GetHashCode();
    }
}
