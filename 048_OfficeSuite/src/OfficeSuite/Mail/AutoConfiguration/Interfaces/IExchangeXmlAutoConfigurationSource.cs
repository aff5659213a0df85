namespace OfficeSuite.Mail.AutoConfiguration.Interfaces;

/// <summary>
/// The Exchange XML source's own service type, so that its factory can resolve it apart from the other sources.
/// </summary>
internal interface IExchangeXmlAutoConfigurationSource : IAutoConfigurationSource
{
}
