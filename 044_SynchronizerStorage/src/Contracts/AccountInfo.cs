namespace Synchronizer.Storage.Contracts
{
    /// <summary>
    /// The signed-in account and its sync folder, with the folder's index node.
    /// </summary>
    public class AccountInfo
    {
        public string Account { get; set; }

        public string Path { get; set; }

        public ulong IndexNode { get; set; }
    }
}
