using System.Collections.Generic;
using System.Xml.Serialization;

namespace OfficeSuite.Mail.AutoConfiguration.Sources;

/// <summary>
/// The body of an Exchange XML autodiscover request: the address to look up and the response schema asked for.
/// </summary>
[XmlRoot(ElementName = "Autodiscover", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006")]
public class AutodiscoverRequestXml
{
    public RequestXml Request;
}

public class RequestXml
{
    public string EMailAddress;
    public string AcceptableResponseSchema;
}

/// <summary>
/// An Exchange XML autodiscover answer: either the account's settings (the outlook response schema) or an error.
/// </summary>
[XmlRoot(ElementName = "Autodiscover", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006")]
public class AutodiscoverResponseXml
{
    [XmlElement(ElementName = "Response", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")]
    public OutlookDataXml OutlookData;

    [XmlElement(ElementName = "Response")]
    public ErrorResponseXml ErrorResponse;
}

public class OutlookDataXml
{
    public AccountXml Account;
}

public class AccountXml
{
    public string AccountType;
    public string Action;

    [XmlElement(ElementName = "Protocol")]
    public List<ProtocolXml> Protocol = new List<ProtocolXml>();
}

public class ErrorResponseXml
{
    public ErrorXml Error;
}

public class ErrorXml
{
    public string ErrorCode;
    public string Message;
}
