/*
 * Uses a named mutex in the Global namespace, whose ACL lets everyone open it, to tell whether
 * another instance already exists, and can listen on a named pipe for a quit command. The
 * constructor builds the name and opens or creates the mutex, and IsAlreadyRunning reads whether
 * that creation was new. This class never waits on the mutex, so holding its handle open is what
 * marks a running instance. Dispose stops the pipe server before disposing the mutex.
 */
using QuareFen.Logging;
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace QuareFen.Core
{
    public delegate void ReceivedQuitCommandDelegate();
    public class ServiceApplication : IDisposable
    {
        private const string TAG = "ServiceApplication";

        private readonly string _instanceMutexName;
        private CrossProcessSynchronizationMutex _appInstanceMutex = null;

        private PipeServer _pipeServer = null;

        public ServiceApplication(string uniqueInstanceName)
        {
            _instanceMutexName = CreateInstanceMutexName(uniqueInstanceName);

            var mutexSecurity = CreateMutexFullControlPermissions();
            // Created here and kept until Dispose, so later instances opening the same name get
            // CreatedNew false while this object lives.
            _appInstanceMutex = CreateInstanceMutex(mutexSecurity);
        }

        /// <summary>
        /// Used to determine if another instance of the same Service is already running on the system.
        /// </summary>
        /// <returns>false if this is the only instance. Returns true if another instance is already created</returns>
        public bool IsAlreadyRunning()
        {
            // CreatedNew is false when the name already existed as this object opened it, meaning
            // another holder is alive.
            return !_appInstanceMutex.CreatedNew;
        }

        /// <summary>
        /// Creates the pipe server used to comunicate with the application
        /// </summary>
        public void ListenForQuitCommand(string pipeName, ReceivedQuitCommandDelegate quitCommandHandler)
        {
            _pipeServer = new PipeServer(pipeName);
            // Subscribed before Start, so a quit that arrives at once still reaches the handler.
            _pipeServer.QuitCommandReceived += quitCommandHandler;
            _pipeServer.Start();
        }

        #region IDisposable Support

        private bool _disposedValue = false; // To detect redundant calls

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (_pipeServer != null)
                    {
                        // Stop sets the flag and unblocks the waiting pipe thread; it does not
                        // wait for that thread to end.
                        _pipeServer.Stop();
                        _pipeServer = null;
                    }

                    if (_appInstanceMutex != null)
                    {
                        _appInstanceMutex.Dispose();
                        _appInstanceMutex = null;
                    }
                }

                _disposedValue = true;
            }
        }

        #endregion

        /// <summary>
        /// WorldSid is the Everyone group, so every account gets full control over the mutex name.
        /// </summary>
        private MutexSecurity CreateMutexFullControlPermissions()
        {
            // This part is required for running with a different account.
            var mutexAccessRule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow);

            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(mutexAccessRule);

            return mutexSecurity;
        }

        private CrossProcessSynchronizationMutex CreateInstanceMutex(MutexSecurity mutexSecurity)
        {
            var mutex = new CrossProcessSynchronizationMutex(_instanceMutexName, mutexSecurity);
            Log.WriteRelease(TAG, $"Mutex '{_instanceMutexName}' acquired: {mutex.CreatedNew}");

            return mutex;
        }

        private string CreateInstanceMutexName(string instanceName)
        {
            // "MyService" becomes "Global\MyService", which puts the name in the namespace shared
            // by all sessions; a name that already has the prefix is kept as it is.
            const string NamespaceInfix = "Global\\";
            if (!instanceName.StartsWith(NamespaceInfix))
            {
                return NamespaceInfix + instanceName;
            }

            return instanceName;
        }
    }
}
