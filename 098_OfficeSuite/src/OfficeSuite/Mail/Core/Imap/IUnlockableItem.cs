/*
 * An unlockable handle that also carries an item of type T.
 */
namespace OfficeSuite.Mail.Core.Imap;

internal interface IUnlockableItem<T> : IUnlockable
{
    T Item { get; }
}
