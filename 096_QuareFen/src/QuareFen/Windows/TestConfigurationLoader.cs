/*
 * Loads the test configuration XML for a deployment type from the packaged or the unpackaged path,
 * and falls back to an empty document.
 */
using System.Xml.Linq;
using QuareFen.Windows.Constants;
using QuareFen.Platform;
using System;
using System.IO;

namespace QuareFen.Windows
{
    public class TestConfigurationLoader
    {
        public static XDocument Load(DeploymentType deploymentType)
        {
            string testConfigPath = TestConfigurationFileNames.UnpackagedTestConfigurationFilePath;
            if (deploymentType.IsPackage())
                testConfigPath = TestConfigurationFileNames.PackageTestConfigurationFilePath;

            try
            {
                if (File.Exists(testConfigPath))
                {
                    return XDocument.Load(testConfigPath);
                }
            }
            catch (Exception)
            {
            }

            // Reached when the file is missing or fails to load; its Root is null, so callers must
            // check before reading elements.
            return new XDocument();
        }
    }
}
