namespace MiraLor.CommandLine
{
    /// <summary>
    /// Plain holder with internal accessors, so only this assembly reads or fills it. Values are
    /// not validated and may be null.
    /// </summary>
    public class CloudOptions
    {
        internal string CloudFileKey
        {
            get;
            set;
        }

        internal string CloudFileAccount
        {
            get;
            set;
        }

        internal string AccountId
        {
            get;
            set;
        }

        internal string FileName
        {
            get;
            set;
        }

        internal string FilePath
        {
            get;
            set;
        }
    }
}
