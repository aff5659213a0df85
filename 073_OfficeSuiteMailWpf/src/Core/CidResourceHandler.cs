/*
 * Answers cid: URL requests from the CefSharp browser by searching every message in the supplied
 * collection for the referenced part. Both request methods strip the "cid:" prefix and start
 * GetStream for every message in parallel. When all of these finish, the first non-null stream
 * becomes the base handler's Stream and the request resumes through the callback. GetStream loads
 * the part into a stream from the memory stream factory. If the loader reports the part as not
 * loaded, it falls back to a "<cid>.png" file in the user temp directory. Errors are logged and
 * yield null. All requests share one cancellation source, which the continuations dispose once
 * results are in.
 */
using CefSharp;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Interfaces;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.Core;

using QuareFen.Core.Contracts.Interfaces;

public class CidResourceHandler : ResourceHandler, ICidResourceHandler
{
	private readonly IGlobalSettings settings;
	private readonly ILogger logger;
	private readonly IApplication application;
	private readonly IMemoryStreamFactory recyclableMemoryStreamManager;
	private readonly IEnumerable<AccountItem> messages;
	/// <summary>
	/// Its token is passed to every load started by this handler; each request's continuation
	/// disposes it.
	/// </summary>
	private CancellationTokenSource tcs = new CancellationTokenSource();

	public CidResourceHandler( IApplication application, IEnumerable<AccountItem> messages, IMemoryStreamFactory recyclableMemoryStreamManager,
		IGlobalSettings settings, ILogger logger ) : base( DefaultMimeType, null )
	{
		this.application = application;
		this.messages = messages;
		this.recyclableMemoryStreamManager = recyclableMemoryStreamManager;
		this.settings = settings;
		this.logger = logger;
		// Lets the base ResourceHandler dispose whichever Stream is assigned below once it has
		// been served.
		AutoDisposeStream = true;
		// The header name lookup ignores case.
		Headers.Add( new NameValueCollection( StringComparer.InvariantCultureIgnoreCase ) { { "Cache-Control", "stale-while-revalidate" } } );
	}

	private async Task<Stream> GetStream( string cid, AccountItem message, CancellationToken cancellationToken )
	{
		IMailAccount account;
		Stream contentStream = null;
		try
		{
			account = application.GetAccount<IMailAccount>( message.Account );
			// If the token is already cancelled, Task.Run does not start the work; the resulting
			// cancellation is caught below and null is returned.
			contentStream = await Task.Run( async () =>
			{
				Stream result = recyclableMemoryStreamManager.GetStream();
				bool loaded;
				try
				{
					var mailMessagePart = account.MailMessageLoader.GetMessagePart( (ulong)message.Id, cid );
					loaded = await account.MailMessageLoader.LoadMessagePartAsync( mailMessagePart, result, tcs.Token );
				}
				catch
				{
					// The half-filled stream is released before rethrowing, so the outer catch
					// logs the error and nothing leaks.
					result?.Dispose();
					throw;
				}
				// has message bodies, but the id is not in one of those entities
				if( !loaded )
				{
					try
					{
						result?.Dispose();
						result = null;

						// The trailing separator makes the prefix test match only paths inside the
						// directory itself, not sibling folders that share its name prefix.
						string baseDir = Path.GetFullPath( settings.UserTempDir + "\\" );
						string path = Path.GetFullPath( settings.UserTempDir + "\\" + cid + ".png" );
						// The file is opened only if the resolved path stays under the temp
						// directory; a cid with ..\ segments that climb out leaves result null.
						if( path.StartsWith( baseDir, StringComparison.OrdinalIgnoreCase ) )
						{
							result = File.OpenRead( path );
						}
					}
					catch( FileNotFoundException )
					{
					}
				}

				return result;
			}, cancellationToken );

			if( contentStream != null )
			{
				// The loader left the position at the end of what it wrote, so the stream is
				// rewound for the browser to read from the start.
				contentStream.Position = 0;
			}
		}
		catch( Exception exception )
		{
			// Logging here without rethrowing means one message's failure yields null instead of
			// faulting Task.WhenAll for the others.
			logger.LogError( exception );
		}

		return contentStream;

	}

	public override CefReturnValue ProcessRequestAsync( IRequest request, ICallback callback )
	{
		// Replace removes every occurrence of "cid:", not just the leading one.
		var cid = request.Url.Replace( "cid:", string.Empty );
		List<Task<Stream>> tasks = new List<Task<Stream>>();

		foreach( var message in messages )
		{
			tasks.Add( GetStream( cid, message, tcs.Token ) );
		}

		// Results come back in the order of messages, so the earliest message that has the part
		// wins; with no messages, Stream stays null.
		Task.WhenAll( tasks ).ContinueWith( t =>
		{
			Stream = t.Result.FirstOrDefault( s => s != null );
			callback.Continue();
			tcs?.Dispose();
		} );
		// ContinueAsync tells CEF that the handler will call callback.Continue itself later.
		return CefReturnValue.ContinueAsync;
	}

	/// <summary>
	/// Same lookup as ProcessRequestAsync, but it also sets status 200, and it returns true right
	/// away while loading goes on in the background.
	/// </summary>
	public bool ProcessRequest( IRequest request, ICallback callback )
	{
		var cid = request.Url.Replace( "cid:", string.Empty );
		List<Task<Stream>> tasks = new List<Task<Stream>>();

		foreach( var message in messages )
		{
			tasks.Add( GetStream( cid, message, tcs.Token ) );
		}

		Task.WhenAll( tasks ).ContinueWith( t =>
		{
			Stream = t.Result.FirstOrDefault( s => s != null );
			StatusCode = 200;
			callback.Continue();
			tcs?.Dispose();
		} );

		return true;
	}
}
