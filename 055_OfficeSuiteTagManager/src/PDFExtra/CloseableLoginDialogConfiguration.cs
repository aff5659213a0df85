/*
 * Data-contract model saying whether the login dialog can be closed, with a non-closeable Default.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    [DataContract(Namespace = "http://schemas.example", Name = "CloseableLoginDialogConfiguration")]
    public class CloseableLoginDialogConfiguration
    {
        [DataMember(Name = "IsCloseable")]
        public bool IsCloseable { get; set; }

        public static CloseableLoginDialogConfiguration Default
        {
            get
            {
                // Each get builds a new instance, so a caller that changes the result does not
                // change later defaults.
                var @default = new CloseableLoginDialogConfiguration
                {
                    IsCloseable = false
                };

                return @default;
            }
        }

    }
}
