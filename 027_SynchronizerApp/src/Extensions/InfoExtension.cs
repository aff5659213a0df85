/*
 * Extension checks on an AccountInfo that accept a null receiver and return false for it instead
 * of throwing.
 */
namespace SynchronizerApp.Extensions
{
    using Synchronizer.Storage.Contracts;

    public static class InfoExtension
    {
        public static bool IsReliable(this AccountInfo info)
        {
            return info != null && info.Account != null && info.Path != null;
        }

        public static bool IsSame(this AccountInfo info, string account, string path, ulong indexNode)
        {
            // With a null info, info?.IndexNode is null, and null never equals the non-nullable
            // indexNode, so the whole test is false.
            return info?.Account == account &&
                   info?.Path == path &&
                   info?.IndexNode == indexNode;
        }
    }
}
