/*
 * Exposes the running application's version through IVersionService by delegating to
 * ApplicationUtils.
 */
using System;
using QuareFen.Wpf.Utils;
using MiraLor.Utils;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Organizer.Wpf.Services
{
    public class VersionService: IVersionService
    {
        public Version GetApplicationVersion()
        {
            return ApplicationUtils.GetCurrentApplicationVersion(); 
        }
    }
}
