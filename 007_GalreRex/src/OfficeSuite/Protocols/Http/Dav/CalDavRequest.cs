using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Domain;

namespace OfficeSuite.Protocols.Http.Dav;

/// <summary>
/// A WebDAV request with an XML body: the root from GetRequest, a prop element naming the
/// Properties (left out when there are none), then what ConfigureRootElement adds.
/// </summary>
public abstract class CalDavRequest<T> : HttpRequest<T>
{
	protected CalDavRequest(Uri uri) : base(uri)
	{
	}

	/// <summary>
	/// Sent as the Depth header: 1 reaches the resource and its members, 0 the resource alone.
	/// </summary>
	protected int Depth { get; set; } = 1;

	protected abstract IEnumerable<XName> Properties { get; }

	protected abstract XElement GetRequest();

	protected virtual void ConfigureRootElement(XElement root)
	{
	}

	public override void Configure(HttpRequestMessage request)
	{
		base.Configure(request);
		request.Headers.Add("Depth", Depth.ToString());

		var root = GetRequest();
		var properties = Properties?.ToList();
		if (properties?.Count > 0)
		{
			root.Add(new XElement(Protocol.Dav.Prop, properties.Select(name => new XElement(name))));
		}

		ConfigureRootElement(root);
		request.Content = new StringContent(root.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "application/xml");
	}
}
