using CefSharp;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Cef;

/// <summary>
/// Resource handler specifically designed to handle HTTP POST requests containing Base64 encoded data.
/// </summary>
internal class Base64FormDataResourceHandler : ResourceHandler, IBase64FormDataResourceHandler
{
	/// <summary>
	/// These byte arrays are compared against the raw POST body, so they must stay ASCII.
	/// </summary>
	private static byte[] dataUrlPrefix = { 100, 97, 116, 97, 58 }; // data:
	private static byte[] base64Bytes = { 98, 97, 115, 101, 54, 52, 44 }; // base64,
	private readonly IBase64PayloadProcessor payloadProcessor;
	/// <summary>
	/// Set only when the payload is parsed and processed; otherwise the response body is empty.
	/// </summary>
	private object responseObject;

	/// <summary>
	/// Initializes a new instance of the <see cref="Base64FormDataResourceHandler"/> class with the specified payload processor.
	/// </summary>
	/// <param name="payloadProcessor"> Responsible for processing the incoming Base64 data from the HTTP requests (required). </param>
	public Base64FormDataResourceHandler(IBase64PayloadProcessor payloadProcessor)
		: base("text/html")
	{
		this.payloadProcessor = payloadProcessor;
		// Lets the base handler dispose the response stream after it has been sent.
		AutoDisposeStream = true;
		// The headers mark the JSON response as uncacheable, so every POST is processed afresh.
		Headers.Add(new NameValueCollection(StringComparer.InvariantCultureIgnoreCase)
		{
			{ "Content-Type", $"application/json" },
			{ "Cache-Control", $"no-cache, no-store, must-revalidate" },
			{ "Pragma", $"no-cache" },
			{ "Expires", $"0" },
		});
	}

	/// <summary>
	/// Processes an HTTP request asynchronously, extracting and deserializing the request payload,
	/// applying any custom processing logic via the payload processor and generating a response.
	/// </summary>
	/// <param name="request">The HTTP request object (required).</param>
	/// <param name="callback">The callback used to continue the resource handling (required).</param>
	/// <returns>A Task that represents the asynchronous operation.</returns>
	public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
	{
		CefReturnValue result = CefReturnValue.Continue;

		// the request needs to be a POST with a byte array
		if (request?.PostData != null && request?.PostData?.Elements?.Count == 1)
		{
			// ContinueAsync tells CEF that the response arrives later through callback.Continue,
			// which must always be called.
			result = CefReturnValue.ContinueAsync;

			Task.Run(async () =>
			{
				try
				{
				byte[] elementBytes = request.PostData.Elements.First().Bytes;

				/* ------------------------------------------------------------ */
				/* PATTERN: data:*;...;base64,xxxx                       */
				/* LOCATE base64                                             */
				/* ------------------------------------------------------------ */
				bool dataPrefix = false;

				// A body shorter than "data:" cannot match and is passed through with an empty
				// response.
				if (dataUrlPrefix.Length <= elementBytes.Length)
				{
					dataPrefix = true;

					for (int i = 0; i < dataUrlPrefix.Length; i++)
					{
						if (dataUrlPrefix[i] != elementBytes[i])
						{
							dataPrefix = false;
							break;
						}
					}
				}

				long base64Index = 0;

				if (dataPrefix)
				{
					bool base64 = false;
					int indexEnd = -1;

					// Scans for the first ';' after "data:"; example: "data:image/png;base64,xx"
					// finds ';' at index 14, so base64Index becomes 22.
					for (int i = dataUrlPrefix.Length + 1; i < elementBytes.Length; i++)
					{
						if (elementBytes[i] == 59 && elementBytes.Length > base64Bytes.Length + i) // ends with ;
						{
							base64 = true;
							indexEnd = i;

							for (int j = 0; j < base64Bytes.Length; j++)
							{
								if (base64Bytes[j] != elementBytes[i + j + 1])
								{
									base64 = false;
									break;
								}
							}

							// Only the first ';' is checked; if "base64," does not follow it, the
							// scan stops.
							if (!base64)
							{
								break;
							}
							else
							{
								base64Index = i + base64Bytes.Length + 1;
								break;
							}
						}
					}

					string mimeType = null;
					string typeName = null;

					if (base64 && indexEnd > -1)
					{
						// Takes the bytes between "data:" and ';', for example "image/png".
						byte[] typeNameBytes = elementBytes.Skip(5).Take(indexEnd - 5).ToArray();
						string name = Encoding.UTF8.GetString(typeNameBytes);
						string[] names = name.Split('/');

						// A type without exactly one '/' is rejected and the processor is not
						// called.
						if (names.Length == 2)
						{
							mimeType = names[0];
							typeName = names[1];
						}
					}

					if (!string.IsNullOrEmpty(mimeType) && !string.IsNullOrEmpty(typeName))
					{
						// base64Index points at the first byte after "base64,", so the processor
						// can decode the body in place.
						object processedResult = await payloadProcessor.ProcessAsync(elementBytes, base64Index, mimeType, typeName, request.Url);

						responseObject = processedResult;
					}
				}

				/* ------------------------------------------------------------ */
				/* RETURN THE RESPONSE WITH THE CALLBACK                        */
				/* ------------------------------------------------------------ */

				MemoryStream stream = new MemoryStream();

				if (responseObject != null)
				{
					// Camel-case names match the page's JavaScript, and HTML escaping keeps the
					// JSON safe to embed in markup.
					string responseJson = JsonConvert.SerializeObject(responseObject,
						new JsonSerializerSettings
						{
							ContractResolver = new CamelCasePropertyNamesContractResolver(),
							StringEscapeHandling = StringEscapeHandling.EscapeHtml
						});

					byte[] responseBytes = Encoding.UTF8.GetBytes(responseJson);

					stream.Write(responseBytes, 0, responseBytes.Length);
				}

				// Rewinds the stream so the base handler reads it from the start.
				stream.Position = 0;

				StatusCode = 200;
				Stream = stream;

				}
				finally
				{
					// Called on every path inside the task; without it the request would hang.
					callback.Continue();
				}
			});
		}

		return result;
	}
}
