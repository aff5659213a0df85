using System;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// Supplies the running application's version as four numeric parts.
    /// </summary>
    public interface IVersionService
    {
        /// <summary>
        /// Product version in format 3.2.7.32
        /// </summary>
        public Version GetApplicationVersion();
    }
}
