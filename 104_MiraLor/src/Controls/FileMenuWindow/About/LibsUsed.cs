/*
 * Holds the four text sections of one libraries XML resource, deserialized from a Libraries root
 * element.
 */
using System.Xml.Serialization;

namespace MiraLor.Controls.FileMenuWindow.About;

[XmlRoot("Libraries")]
public class LibsUsed
{
    public String LibrariesUsed { get; set; }
    public String ThirdPartyLicenses { get; set; }
    public String OptionalNotices { get; set; }
    public String Descriptions { get; set; }
}
