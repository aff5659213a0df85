using QuareFen.Windows.CommandLine;

namespace MiraLor.InstanceRunner
{
    /// <summary>
    /// The runs that hand the new instance an extra action as well (the name of an ExtraAction that
    /// it runs once the file is open), as OpenLocalFile(filePath, extraAction) does for a local file.
    /// </summary>
    public static partial class Runner
    {
        public static void OpenCloudFile(string account, string fileAccount, string fileKey, string fileName, string filePath, string extraAction)
        {
            OpenInSameModule(ArgumentFormatter.Format(
                ArgumentsBuilder.GetOpenCloudFileArguments(fileKey, account, fileName, filePath, fileAccount),
                ArgumentFormatter.FormatWithoutQuotes("extra-action", extraAction)));
        }

        public static void OpenSharedLink(string fileAccount, string fileKey, string fileName, string extraAction)
        {
            OpenInSameModule(ArgumentFormatter.Format(
                ArgumentsBuilder.GetOpenSharedLinkArguments(fileAccount, fileKey, fileName),
                ArgumentFormatter.FormatWithoutQuotes("extra-action", extraAction)));
        }
    }
}
