/*
 * Runs a native collaboration proxy inside a WPF application that stays alive until it is told to
 * quit. On startup it registers dependencies, exits if another instance is already running,
 * listens on a named pipe for a quit command, then binds the proxy to a loopback port. The port
 * comes from shared settings first; if that is zero or fails, ports are tried upward from 28100,
 * and the one that binds is saved back to settings. Native log messages reach the managed log
 * through a static delegate. A quit command runs on the dispatcher, stops the native proxy and
 * then shuts the application down.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using QuareFen.Logging;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Settings;
using QuareFen.Windows.Diagnostics;
using System.Windows.Threading;
using QuareFen.Core;
using CommonServiceLocator;
using QuareFen.Telemetry;
using MiraLor.Settings;

namespace OfficeSuite.Collaboration
{
    /// <summary>
    /// P/Invoke entry points into collabProxy.dll; the enum values must match the integer codes the
    /// native side uses.
    /// </summary>
    internal static class CollabProxyApi
    {
        public enum LogLevel { log_debug = 0, log_info = 1, log_warning = 2, log_error = 3 };
        public enum StartProxyErrors { noError = 0, bindPortInUse = 1 };

        public delegate void LogFunction(string message, LogLevel level);

        [DllImport("collabProxy.dll")]
        public static extern void addLogWriter(LogFunction logF);

        /// <summary>
        /// Strings are marshalled as UTF-16, and the entry point is looked up by its exact name
        /// with no A/W suffix.
        /// </summary>
        [DllImport("collabProxy.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern StartProxyErrors startProxy(string bindUrl, string serverUrl, string dataDir);

        [DllImport("collabProxy.dll")]
        public static extern void stopProxy();
    }

    public partial class App : MiraLor.RenriNia
    {
        private const string TAG = "App";
        private const string InstanceName = "5438257E-18C5-4D7E-82A9-8F55CC383D11";
        private const string ShutdownPipeName = "E969CBA6-3423-42B8-8D95-5381FD1437C5";

        private static readonly string SettingsJsonPath = System.IO.Path.Combine(MiraLor.PathConstants.ApplicationDataDirectory, "collabSettings.json");

        private static readonly string CollabDataDir = System.IO.Path.Combine(MiraLor.PathConstants.ApplicationDataDirectory, "collabData");
        /// <summary>
        /// Held in a static field so the delegate handed to native code stays referenced and is not
        /// garbage collected while the DLL can still call it.
        /// </summary>
        private static readonly CollabProxyApi.LogFunction _loggingDelegate = new CollabProxyApi.LogFunction(LogMessage);

        private QuareFen.Core.ServiceApplication _service;

        public App() : base(SettingsJsonPath, "OfficeSuite.Collaboration", MiraLor.AppConfiguration.TelemetryHost)
        {
            _service = new QuareFen.Core.ServiceApplication(InstanceName);
        }

        /// <summary>
        /// Maps native severities onto managed log calls, all tagged "C++"; log_debug and any
        /// unlisted value fall through to WriteDebug.
        /// </summary>
        private static void LogMessage(string msg, CollabProxyApi.LogLevel level)
        {
            switch (level)
            {
                case CollabProxyApi.LogLevel.log_info:
                case CollabProxyApi.LogLevel.log_warning:
                    Log.WriteError("C++", msg);
                    break;
                case CollabProxyApi.LogLevel.log_error:
                    Log.WriteRelease("C++", msg);
                    break;
                default:
                    Log.WriteDebug("C++", msg);
                    break;
            }
        }

         protected override void OnStartup(StartupEventArgs e)
        {
            Log.WriteRelease(TAG, "OnStartup");

            // Must run before StartTheProxy, which resolves ISharedSettingsRepository through
            // ServiceLocator.
            OfficeSuite.Collaboration.DIConfig.DependencyConfig.Setup();

            base.OnStartup(e);
            // Keeps the process running with no open windows; it ends only through the Shutdown
            // calls in this class.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            if (_service.IsAlreadyRunning())
            {
                Log.WriteRelease(TAG, "Proxy already running");
                Shutdown();
                return;
            }

            // The proxy is started only after the quit listener is in place.
            _service.ListenForQuitCommand(ShutdownPipeName, ShutdownCommandHandler);
            StartTheProxy();
        }

        private void ShutdownCommandHandler()
        {
            // Invoke runs the stop on the application's dispatcher thread, which Shutdown
            // requires, whatever thread the pipe callback arrives on.
            Dispatcher.Invoke(() =>
            {
                Log.WriteRelease(TAG, "Shutdown received from pipe");
                StopService();
            });
        }

        private void StopService()
        {
            Log.WriteRelease(TAG, "Stopping service");
            // The native proxy is stopped before the application shuts down.
            CollabProxyApi.stopProxy();
            Shutdown();
        }


        private CollabProxyApi.StartProxyErrors TryStartProxy(int port)
        {
            Log.WriteRelease(TAG, $"Checking port {port}");
            return CollabProxyApi.startProxy("tcp://127.0.0.1:" + port, MiraLor.AppConfiguration.CollaborationServerUrl, CollabDataDir);
        }

        private void StartTheProxy()
        {
            Log.WriteRelease(TAG, "Starting proxy");
            // Registered before any start attempt so that native messages from binding are logged.
            CollabProxyApi.addLogWriter(_loggingDelegate);
            
            // Starts as a failure so that a saved port of 0 skips the first attempt and goes
            // straight to the scan.
            CollabProxyApi.StartProxyErrors lastError = CollabProxyApi.StartProxyErrors.bindPortInUse;
            int port = 0;
            var settingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            var collaborationSettings = settingsRepository.Read<MiraLor.Settings.ICollaborationSettings>();

            port = collaborationSettings.ProxyPort;
            if (port != 0)
            {
                lastError = TryStartProxy(port);
            }

            if (lastError != CollabProxyApi.StartProxyErrors.noError)
            {
                // For example, if 28100 and 28101 report bindPortInUse, 28102 is tried next and
                // kept if it succeeds.
                port = 28100;
                while (lastError != CollabProxyApi.StartProxyErrors.noError)
                {
                    lastError = TryStartProxy(port);
                    if (lastError != CollabProxyApi.StartProxyErrors.noError)
                        ++port;
                }
            }

            if (lastError == CollabProxyApi.StartProxyErrors.noError)
            {
                Log.WriteRelease(TAG, $"Proxy started on port {port}");
                
                // Changes the setting only when the port differs; for example, saved 0 and bound
                // 28101 stores 28101, which is tried first on the next launch.
                settingsRepository.ReadWriteAtomic((MiraLor.Settings.ICollaborationSettings settings) =>
                {
                    if (port != settings.ProxyPort)
                    {
                        settings.ProxyPort = port;
                    }
                });
            }
            else
            {
                Log.WriteRelease(TAG, $"Proxy failed to start. Last error {lastError}");

                var customParams = new Dictionary<string, object>();
                customParams.Add("LastError", lastError);

                MsTelemetry.SendEvent("FailedStartCollaborationProxy", customParams);
                Shutdown();
            }
        }
    }
}
