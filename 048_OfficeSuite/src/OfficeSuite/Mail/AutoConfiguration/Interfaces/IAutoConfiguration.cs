/*
 * Supplies the ordered list of sources used to discover server configurations.
 */
using System.Collections.Generic;
namespace OfficeSuite.Mail.AutoConfiguration.Interfaces;

public interface IAutoConfiguration
{
    IReadOnlyList<IAutoConfigurationSource> GetSources();
}
