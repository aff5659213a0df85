/*
 * Sets up the Sentry SDK once from an Options object and filters outgoing events through a
 * before-send callback. Init copies the options into SentryOptions, adds default tags and keeps
 * the returned handle, which Shutdown disposes. While that handle is held, further Init calls do
 * nothing. Before each send, events whose level the filter rejects are dropped. Events not tagged
 * Send-Multiple=true are also dropped when a hash of their message, exception text and stack trace
 * is already in the set.
 */
using System;
using System.Collections.Concurrent;
using Sentry;
using System.Collections.Generic;
using System.Text;

namespace QuareFen.Telemetry.SentryIO
{
	internal class SentryRuntime
	{
		IDisposable initHandle;
		/// <summary>
		/// Hashes of events already let through. Shutdown does not clear it, and access is guarded
		/// by a lock in OnBeforeSend.
		/// </summary>
		HashSet<int> sendEventsHash = new HashSet<int>();
		Func<SentryLevel, bool> sendFilter;

		public void Init(Options options)
		{
			if (initHandle == null)
			{
				SentryOptions opt = new SentryOptions();

				opt.Dsn = options.Host;
				opt.Environment = options.Environment;
				opt.SampleRate = options.SampleRate;
				opt.TracesSampleRate = options.TracesSampleRate;
				opt.SendDefaultPii = options.SendPersonalInformation;
				// When no filter is given, every level passes.
				sendFilter = options.SendFilter ?? ((level) => { return true; });
				// Returning null from the before-send callback makes the SDK discard the event.
				opt.SetBeforeSend((sentryEvent, hint) => OnBeforeSend(sentryEvent));

				if (!string.IsNullOrEmpty(options.ApplicationName))
				{
					opt.DefaultTags.Add("Application-Name", options.ApplicationName);
				}
				if (!string.IsNullOrEmpty(options.Platform))
				{
					opt.DefaultTags.Add("platform", options.Platform);
				}

				initHandle = SentrySdk.Init(opt);
			}
		}

		int ComputeEventHash(SentryEvent sentryEvent)
		{
			using (ComputeHashStream cstream = new ComputeHashStream())
			{
				byte[] data = null;

				if (sentryEvent.Message?.Message != null)
				{
					data = UnicodeEncoding.Unicode.GetBytes(sentryEvent.Message.Message);
					cstream.Write(data, 0, data.Length);
				}
				if (sentryEvent.Exception != null)
				{
					if (sentryEvent.Exception.Message != null)
					{
						data = UnicodeEncoding.Unicode.GetBytes(sentryEvent.Exception.Message);
						cstream.Write(data, 0, data.Length);
					}
					if (sentryEvent.Exception.StackTrace != null)
					{
						data = UnicodeEncoding.Unicode.GetBytes(sentryEvent.Exception.StackTrace);
						cstream.Write(data, 0, data.Length);
					}
				}
				else
				{
					// Events without an exception also hash the current stack trace, as read
					// inside this callback.
					data = UnicodeEncoding.Unicode.GetBytes(Environment.StackTrace);
					cstream.Write(data, 0, data.Length);
				}

				return cstream.Hash;
			}
		}

		SentryEvent OnBeforeSend(SentryEvent sentryEvent)
		{
			// Events with no level skip the level filter entirely.
			if (sentryEvent.Level.HasValue && !sendFilter(sentryEvent.Level.Value))
			{
				sentryEvent = null;
			}
			else if (!sentryEvent.Tags.ContainsKey("Send-Multiple") || !sentryEvent.Tags["Send-Multiple"].Equals("true", StringComparison.OrdinalIgnoreCase))
			{
				// This step is skipped only when the Send-Multiple tag equals "true" in any letter
				// case, such as "TRUE".
				int hash = ComputeEventHash(sentryEvent);

				lock (sendEventsHash)
				{
					if (!sendEventsHash.Contains(hash))
					{
						sendEventsHash.Add(hash);
					}
					else
					{
						sentryEvent = null;
					}
				}
			}

			return sentryEvent;
		}

		public void Shutdown()
		{
			// Clearing the handle lets a later Init configure the SDK again.
			if (initHandle != null)
			{
				initHandle.Dispose();
				initHandle = null;
			}
		}
	}
}
