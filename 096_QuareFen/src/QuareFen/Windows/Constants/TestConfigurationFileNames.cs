/*
 * Fixed absolute paths of the test configuration XML, one for packaged and one for unpackaged
 * installs.
 */
namespace QuareFen.Windows.Constants
{
    public class TestConfigurationFileNames
    {
        public const string UnpackagedTestConfigurationFilePath = @"c:\_MS_\MSOS_test_config.xml";
        public const string PackageTestConfigurationFilePath = @"c:\_MS_\UWP\MSOS_test_config.xml";
    }
}
