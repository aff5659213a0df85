/*
 * Two parameterless getters return TelreZoInfo values, and GetCloudDirectory turns a FileResult
 * into a sequence of directory strings.
 */
using System.Collections.Generic;
using MiraLor.Controls.FileMenuWindow.Common;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Cloud
{
    public interface ITelreZoLocations
    {
        TelreZoInfo GetTelreZoDirectory();

        TelreZoInfo GetOfficeSuiteTelreZoInfo();

        IEnumerable<string> GetCloudDirectory(FileResult fileResult);
    }
}
