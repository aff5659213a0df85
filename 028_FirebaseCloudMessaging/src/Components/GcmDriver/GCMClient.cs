/*
 * Keeps a device registered and turns incoming encrypted data messages into MessageReceived
 * events. Start reuses a stored registration unless it is missing, belongs to another sender or is
 * older than the invalidation interval; otherwise it clears the store, registers with back-off
 * retries, saves and reloads. StartCore then builds the cryptographer, network tracker and
 * MCSClient, whose connection factory creates the GcmConnection that drives Connected and
 * Disconnected. Data messages pass through MessageReceivedCallback, HandleIncomingMessage and
 * DecryptData before being raised. Stop cancels pending registration and disposes the connection
 * objects so Start can run again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Google.Protobuf;

using McsProto;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.Components.GcmDriver.Crypto;
using Firebase.Cloud.Messaging.Engine;
using Firebase.Cloud.Messaging.EventArguments;
using Firebase.Cloud.Messaging.Monitoring;
using Firebase.Cloud.Messaging.Network;
using Firebase.Cloud.Messaging.Register;
using Firebase.Cloud.Messaging.Url;
using Firebase.Cloud.Messaging.Utils;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
	public class GCMClient : IGCMClient
	{
		#region constants

		/// <summary>
		/// Every connection built by ConnectionFactory targets this host and port.
		/// </summary>
		private const string Hostname = "mtalk.google.com";
		private const int Port = 5228;
		private const long DefaultUserSerialNumber = 0;

		#endregion constants


		#region fields & properties

		private readonly ISenderId config;
		private readonly IRegister subscription;
		private readonly IFirebaseLog log;
		private readonly IKeyProvider keyProvider;

		private readonly SequencedTaskRunner taskRunner;
		private readonly GcmBackoffPolicy gcmBackoffPolicy;
		private readonly IGCMStore store;
		private readonly Features features;

		/// <summary>
		/// Built in StartCore from the loaded keys; DecryptData relies on it, so messages can only
		/// be decrypted after StartCore.
		/// </summary>
		private Cryptographer cryptographer;
		/// <summary>
		/// One source per start cycle: Stop cancels and replaces it so the next Start gets an
		/// uncanceled token.
		/// </summary>
		private CancellationTokenSource cts;
		private bool started;
		private NetworkConnectionTracker networkConnectionTracker;
		/// <summary>
		/// Assigned by ConnectionFactory, not StartCore, so it stays null until that factory has
		/// been called.
		/// </summary>
		private GcmConnection connection;
		private MCSClient client;
		private bool disposed;
		private bool isConnected;

		#endregion fields & properties


		#region Constructor

		public GCMClient(
			ISenderId config,
			IRegister register,
			SequencedTaskRunner taskRunner,
			GcmBackoffPolicy gcmBackoffPolicy,
			IGCMStore store,
			IFirebaseLog log,
			IKeyProvider keyProvider)
		{
			this.config = config ?? throw new ArgumentNullException(nameof(config));
			this.subscription = register ?? throw new ArgumentNullException(nameof(register));
			this.taskRunner = taskRunner ?? throw new ArgumentNullException(nameof(taskRunner));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
			this.keyProvider = keyProvider ?? throw new ArgumentNullException(nameof(keyProvider));
			this.gcmBackoffPolicy = gcmBackoffPolicy ?? throw new ArgumentNullException(nameof(gcmBackoffPolicy));
			this.store = store ?? throw new ArgumentNullException(nameof(store));

			cts = new CancellationTokenSource();

			features = new Components.GcmDriver.Features();
		}

		#endregion Constructor


		#region events

		public event EventHandler<MessageEventArgs> MessageReceived;
		public event EventHandler Connected;
		public event EventHandler Disconnected;

		#endregion events


		#region public methods

		/// <summary>
		/// Being async void, it cannot be awaited: the caller sees only the work up to the first
		/// await, and exceptions after it are not returned to the caller.
		/// </summary>
		public async void Start()
		{
			ThrowIfDisposed();
			ThrowIfStarted();

			// Set before the first await, so a second Start during registration throws.
			started = true;

			isConnected = false;

			var cancellationToken = cts.Token;

			LoadResult loadResult;

			if (ShouldRegister(out var cachedResult))
			{
				try
				{
					// Clearing existing registrations before register
					store.Destroy();

					// Register
					var registration = await Register(cancellationToken);

					// Register returns null when the token is canceled between attempts, so
					// nothing is saved in that case.
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}

					SaveRegistration(registration);

					// Load from store
					loadResult = store.Load();

					Check.IsTrue(loadResult.Success);
				}
				catch (OperationCanceledException)
				{
					Check.IsTrue(cancellationToken.IsCancellationRequested);

					return;
				}
			}
			else
			{
				loadResult = cachedResult;
			}

			// Create connection
			StartCore(loadResult);
		}

		public void Stop()
		{
			ThrowIfDisposed();
			ThrowIfStopped();

			started = false;

			// Raised here because started is already false, so the connection's own Disconnected
			// event will no longer reach subscribers.
			if (isConnected)
			{
				OnDisconnected();
			}

			isConnected = false;

			// Aborts a registration or back-off wait still running in Start, then swaps in a fresh
			// source for the next Start.
			cts.Cancel();
			cts.Dispose();
			cts = new CancellationTokenSource();

			CleanUp();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion public methods


		#region protected methods

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// The source is not replaced here; the disposed flag makes later Start and
					// Stop throw ObjectDisposedException.
					cts.Cancel();
					cts.Dispose();

					CleanUp();
				}

				disposed = true;
			}
		}

		protected virtual void OnMessageReceived(MessageEventArgs args)
		{
			if (started)
			{
				MessageReceived?.Invoke(this, args);
			}
		}

		protected virtual void OnConnected()
		{
			Connected?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnDisconnected()
		{
			Disconnected?.Invoke(this, EventArgs.Empty);
		}

		#endregion protected methods
		

		#region private methods

		/// <summary>
		/// Retries RegisterAndSend until it succeeds or the token is canceled, waiting
		/// RetryDelay(n) after the nth failure: the first failure waits RetryDelay(1), the second
		/// RetryDelay(2), and so on. Returns null if the token is already canceled when the loop
		/// condition is checked.
		/// </summary>
		private async Task<Registration> Register(CancellationToken cancellationToken)
		{
			Registration registration = null;
			var retryAttempt = 1UL;
			var backoffEntry = gcmBackoffPolicy.GetPolicy();

			while (!cancellationToken.IsCancellationRequested)
			{
				try
				{
					registration = await subscription.RegisterAndSend(cancellationToken);

					break;
				}
				catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
				{
					log.Info("Registration was canceled");

					throw;
				}
				catch (Exception e)
				{
					log.Warn($"Registration failed with error: {e}");

					var delay = backoffEntry.RetryDelay(retryAttempt);

					try
					{
						await Task.Delay(delay, cancellationToken);
					}
					catch (OperationCanceledException)
					{
						log.Info("Back-off delay was canceled");

						throw;
					}
				}

				retryAttempt++;
			}

			return registration;
		}

		private void SaveRegistration(Registration registration)
		{
			// The current sender id and time are stored, and ShouldRegister compares them when the
			// store is loaded again.
			var registrationInfo = new RegistrationInfo(
												   registration.AppId,
												   registration.AndroidId,
												   registration.SecurityToken,
												   config.SenderId,
												   registration.PrivateKey,
												   registration.AuthenticationSecret,
												   DateTime.UtcNow);

			store.AddRegistration(registrationInfo);
		}

		private void CleanUp()
		{
			connection?.Dispose();
			client?.Dispose();
			networkConnectionTracker?.Dispose();

			connection = null;
			client = null;
			networkConnectionTracker = null;
		}

		private void ThrowIfDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		private void StartCore(LoadResult loadResult)
		{
			cryptographer = new Cryptographer(loadResult.PrivateKey, loadResult.AuthenticationSecret);
			// Created before the client because ConnectionFactory hands this field to each
			// GcmConnection.
			networkConnectionTracker = new NetworkConnectionTracker(taskRunner);

			client = new MCSClient(
				taskRunner,
				new GCMStatsRecorder(), 
				store,
				ConnectionFactory,
				log);

			client.Initialize(ErrorCalback, MessageReceivedCallback, MessageSendCallback, loadResult);
			client.Login(loadResult.AndroidId, loadResult.SecurityToken);
		}

		private void ErrorCalback()
		{
		}

		/// <summary>
		/// Login responses are ignored, data messages are processed, and any other message is only
		/// logged.
		/// </summary>
		private void MessageReceivedCallback(MCSMessage mscMessage)
		{
			switch (mscMessage.Protobuf)
			{
				case LoginResponse _:
					log.Info("Login response received by GCM Client. Ignoring.");
					return;

				case DataMessageStanza dataMessageStanza:
					log.Info("A downstream message received. Processing...");

					HandleIncomingMessage(dataMessageStanza);

					return;
			}

			log.Warn("Message with unexpected tag received by GCMClient");
		}

		private void HandleIncomingMessage(DataMessageStanza dataMessageStanza)
		{
			Check.Equal(dataMessageStanza.DeviceUserId, DefaultUserSerialNumber);

			// The encryption entry supplies the salt; a missing key gives null through
			// FirstOrDefault.
			var cryptoKey = dataMessageStanza.AppData.FirstOrDefault(item => item.Key == "crypto-key")?.Value;
			var salt = dataMessageStanza.AppData.FirstOrDefault(item => item.Key == "encryption")?.Value;

			if (cryptoKey == null || salt == null)
			{
				var reason = cryptoKey == null ? "cryptoKey is missing" : "salt is missing";

				log.Error($"Message dropped as it could not be decrypted: {reason}");

				return;
			}

			// A failed decryption has already been logged in DecryptData, so the message is
			// dropped without an event.
			if (DecryptData(dataMessageStanza.RawData, cryptoKey, salt, out var message))
			{
				OnMessageReceived(new MessageEventArgs(message));
			}
		}

		private void MessageSendCallback(long userSerialNumber, string appId, string messageId, MessageSendStatus status)
		{
		}

		/// <summary>
		/// Catches every exception from key parsing and decryption, so a malformed message is
		/// logged and reported as false instead of reaching the MCS client.
		/// </summary>
		private bool DecryptData(ByteString rawData, string cryptoKey, string salt, out string message)
		{
			try
			{
				var (dh, auth) = keyProvider.GetKeys(cryptoKey, salt);

				message = cryptographer.Decrypt(rawData.ToByteArray(), dh, auth);

				return true;
			}
			catch (Exception e)
			{
				log.Error($"Message dropped as it could not be decrypted (crypto-key {PushHeader.Describe(cryptoKey)}; encryption {PushHeader.Describe(salt)}): {e}");
				message = null;

				return false;
			}
		}

		private void ThrowIfStarted()
		{
			if (started)
			{
				throw new InvalidOperationException("already stared");
			}
		}

		private void ThrowIfStopped()
		{
			if (!started)
			{
				throw new InvalidOperationException("already stopped");
			}
		}

		private void GcmConnectionConnected(object sender, EventArgs e)
		{
			// Raised only on the change from disconnected to connected while started, so repeated
			// connection events do not repeat it.
			if (started && !isConnected)
			{
				OnConnected();

				isConnected = true;
			}
		}

		private void GcmConnectionDisconnected(object sender, EventArgs e)
		{
			if (started && isConnected)
			{
				OnDisconnected();

				isConnected = false;
			}
		}

		/// <summary>
		/// Called by MCSClient; each call creates a new GcmConnection with its own back-off policy
		/// and overwrites the connection field, so CleanUp disposes only the most recent one.
		/// </summary>
		private IConnection ConnectionFactory(LoginRequestBuilder loginRequestBuilder, ProtoSentCallback protoSentCallback)
		{
			var gUrl = new GUrl(Hostname, Port);

			var policy = gcmBackoffPolicy.GetPolicy();

			connection = new GcmConnection(gUrl, taskRunner, networkConnectionTracker, policy, loginRequestBuilder, protoSentCallback, log);
			connection.Connected += GcmConnectionConnected;
			connection.Disconnected += GcmConnectionDisconnected;

			return connection;
		}

		/// <summary>
		/// Example: with the seven-day interval, a registration for the current sender validated
		/// three days ago is reused, while one validated eight days ago, or one for another sender,
		/// forces registration and leaves result null.
		/// </summary>
		private bool ShouldRegister(out LoadResult result)
		{
			var storeResult = store.Load();

			result = null;

			if (!storeResult.Success || storeResult.AuthorizedEntity != config.SenderId)
			{
				return true;
			}

			// Refresh token older than defined interval
			var invalidationInterval = features.GetTokenInvalidationInterval();

			// Strictly less than, so a registration exactly seven days old is renewed.
			if (DateTime.UtcNow - storeResult.LastValidatedUtc < invalidationInterval)
			{
				result = storeResult;

				return false;
			}

			return true;
		}

		#endregion private methods
	}
}
