/*
 * Registers and unregisters the current process with the Windows restart manager through the
 * Kernel32 wrappers, and reads back the stored restart command line. Every public method passes
 * its HRESULT to ValidateResult. On failure, ValidateResult logs the code and throws the
 * ApplicationRestartException subtype chosen by the calling method's name.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using QuareFen.Logging;
using QuareFen.Windows;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.CommandLine;
using MiraLor.ApplicationRestart.Exceptions;
using NativeWrappers;
using NativeWrappers.Framework.ErrorCodes;

namespace MiraLor.ApplicationRestart
{
    public class ApplicationRestartRegister : QuareFen.Windows.ApplicationRestart.IApplicationRestartRegister
    {
        /// <summary>
        /// Both flags rule out a restart after a crash or a hang, so registration covers only the
        /// other restart cases Windows offers.
        /// </summary>
        private const RestartOptions Options = RestartOptions.NotOnCrash | RestartOptions.NotOnHang;
        private static int currentProcessId = Process.GetCurrentProcess().Id;

        public void Register()
        {
            // The stored command line is built from the process id captured once at type load, not
            // from caller input.
            HRESULT resultCode = Kernel32.RegisterApplicationRestart(ArgumentsBuilder.GetApplicationRestoreArguments(currentProcessId), (int)Options);
            ValidateResult(resultCode);
        }

        public void Register(string commandLineArguments)
        {
            HRESULT resultCode = Kernel32.RegisterApplicationRestart(commandLineArguments, (int)Options);
            ValidateResult(resultCode);
        }

        public void Unregister()
        {
            HRESULT resultCode = Kernel32.UnregisterApplicationRestart();
            ValidateResult(resultCode);
        }

        public string GetRestartParameters()
        {
            IntPtr windowHandle = Process.GetCurrentProcess().Handle;
            string restartCommandLine = null;
            int commandLineSize = 0;
            RestartOptions options;
            // The first call passes no buffer and a size of zero, so the API reports the needed
            // length in commandLineSize.
            HRESULT restartSettingsResult = Kernel32.GetApplicationRestartSettings(windowHandle, restartCommandLine, ref commandLineSize, out options);
            if (restartSettingsResult.Succeeded && commandLineSize > 0)
            {
                // The second call gets a buffer of exactly the reported length, e.g. 20 characters
                // when the first call returned 20; the '#' characters are only filler.
                restartCommandLine = new string('#', commandLineSize);
                restartSettingsResult = Kernel32.GetApplicationRestartSettings(windowHandle, restartCommandLine, ref commandLineSize, out options);
            }

            // Checks whichever call ran last, including the case where the first call failed and
            // the second was skipped.
            ValidateResult(restartSettingsResult);

            if (restartSettingsResult.Succeeded == false)
            {
                return string.Empty;
            }

            return restartCommandLine;
        }
        #region Exceptions
        /// <summary>
        /// Keys come from nameof, so both Register overloads share one entry; a caller with no key
        /// is logged but nothing is thrown.
        /// </summary>
        private static Dictionary<string, Func<HRESULT, ApplicationRestartException>> exceptionFactory = new Dictionary<string, Func<HRESULT, ApplicationRestartException>>()
        {
            { nameof(Unregister), hr => { return new ApplicationUnregisterException(); } },
            { nameof(Register), hr =>
                {
                    // E_FAIL maps to a general register failure; any other failing HRESULT is
                    // reported as invalid arguments.
                    if (hr==HRESULT.E_FAIL)
                    {
                        return new ApplicationRestartRegisterException();
                    }
                    return new ApplicationRestartInvalidArgumentsException();
                }
            },
            { nameof(GetRestartParameters), hr => { return new ApplicationRestartParametersLoadException(); } }
        };
        /// <summary>
        /// The compiler fills callerMethod with the calling member's name, and that name selects
        /// the factory entry.
        /// </summary>
        private void ValidateResult(HRESULT resultCode, [CallerMemberName] string callerMethod = null)
        {
            const string logTag = nameof(ApplicationRestartRegister);
            if (resultCode.Failed)
            {
                Log.WriteError(logTag, $"Error in {callerMethod}. Result code {resultCode.Code}");

                if (callerMethod != null && exceptionFactory.ContainsKey(callerMethod))
                {
                    throw exceptionFactory[callerMethod](resultCode);
                }
            }
        }
        #endregion
    }
}
