using DriveFilePath = MiraLor.Cloud.DriveFilePath;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Localization.Resources;
using Xunit;

namespace OfficeSuite.Tests.Cloud
{
    public class DriveFilePathTests
    {
        [Fact]
        public void CloudPath_FollowsTheParentChainFromTheRootAndShowsFolderNamesWithoutTheirSlash()
        {
            var root = new FileId { Account = "a", Key = "root", Name = "" };
            var team = new FileId { Account = "a", Key = "team", Name = "Team/", Parent = root };
            var file = new FileResult { Account = "a", Key = "report", Name = "Report.docx", Parent = team };

            Assert.Equal(InternationalStrings.CloudName + " > Team > Report.docx", DriveFilePath.GetCloudPath(file));
            Assert.Equal(InternationalStrings.CloudName + " > Team", new DriveFilePath().GetDirectoryPath(file));
        }
    }
}
