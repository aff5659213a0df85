namespace OfficeSuite.Mail.AutoConfiguration.Interfaces;

/// <summary>
/// The ISPDB source's own service type, so that its factory can resolve it apart from the other sources.
/// </summary>
internal interface IIspdbAutoConfigurationSource : IAutoConfigurationSource
{
}
