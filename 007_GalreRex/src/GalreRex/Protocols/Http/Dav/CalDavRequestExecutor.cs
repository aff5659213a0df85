/*
 * Adapts the shared HTTP request executor to CalDAV. It forwards all four dependencies to the base
 * class unchanged and overrides only the Headers list it exposes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http.Contracts;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Protocols.Http.Dav;

internal class CalDavRequestExecutor(
	IServiceProvider serviceProvider,
	IHttpHandlerResponseMapContainer httpHandlerResponseMapContainer,
	IAuthenticationProvider authenticationProvider,
	ILogger logger) : HttpRequestExecutor(serviceProvider, httpHandlerResponseMapContainer, authenticationProvider, logger)
{
	protected internal override IEnumerable<Tuple<string, string>> Headers
	{
		get
		{
			// Builds a new list on each read, so changes one caller makes to the result never
			// reach later requests.
			return new List<Tuple<string, string>>()
			{
				new("User-Agent", $"ApplicationName/ApplicationVersion"),
				new("Accept-Encoding", "gzip, deflate")
			};
		}
	}
}
