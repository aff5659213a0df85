/*
 * Creates COM objects for registered managed types by looking up their class and interface ids and
 * calling CoCreateInstance. The first attempt allows local, in-process, handler and remote server
 * contexts. If that attempt fails, the error is logged and a second attempt adds the lower-trust
 * registration flag. A failure of the second attempt propagates to the caller.
 */
using System;
using System.Security.Principal;
using Extensions;
using static QuareFen.Core.Contracts.AutoUpdate.ILogger_Extensions;
using Windows.Win32;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.Packages
{
    internal class ComInstanceProvider : IComInstanceProvider
    {
        /// <summary>
        /// Built on the first CreateInstance call and reused afterwards.
        /// </summary>
        private ComDescriptorRegistry comDescriptorRegistry;
        private readonly ILogger logger;

        public ComInstanceProvider(ILogger logger)
        {
            this.logger = logger;
        }

        public T CreateInstance<T>() where T : class
        {
            if (comDescriptorRegistry == null)
            {
                comDescriptorRegistry = new ComDescriptorRegistry();
            }

            // Throws KeyNotFoundException before any COM call if T has no registered descriptor.
            var descriptor = comDescriptorRegistry[typeof(T)];

            // Administrator status only affects logging here; both creation attempts are the same
            // either way.
            if (ExecutingAsAdministrator)
            {
                logger.LogInfo("ComInstanceProvider: Running as administrator");
            }

            object obj;
            try
            {
                PInvoke.CoCreateInstance(descriptor.CLSID, null,
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_LOCAL_SERVER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_INPROC_SERVER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_INPROC_HANDLER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_REMOTE_SERVER,
                    descriptor.IID,
                    out obj).ThrowOnFailure();
            } catch(Exception e)
            {
                logger.LogError($"Failed to create instance normally: {e}");
                logger.LogError("Attempting with CLSCTX_ALLOW_LOWER_TRUST_REGISTRATION flag");

                PInvoke.CoCreateInstance(descriptor.CLSID, null,
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_LOCAL_SERVER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_INPROC_SERVER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_INPROC_HANDLER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_REMOTE_SERVER |
                    global::Windows.Win32.System.Com.CLSCTX.CLSCTX_ALLOW_LOWER_TRUST_REGISTRATION,
                    descriptor.IID,
                    out obj).ThrowOnFailure();
            }

            // The as cast yields null rather than throwing when the created object does not
            // implement T.
            return obj as T;
        }

        public static bool ExecutingAsAdministrator
        {
            get
            {
                // The identity is disposed once the role check returns, and the value is
                // recomputed on every read.
                using var identity = WindowsIdentity.GetCurrent();
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
