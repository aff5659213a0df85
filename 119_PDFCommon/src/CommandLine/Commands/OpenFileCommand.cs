/*
 * Startup commands that open a file path from the command line in the given window through
 * OpenOrRecoverLocalFile. The base command passes OpenFilesManagerException failures to a
 * recovery-failure handler and rethrows; the derived command catches any failure and closes the
 * window instead.
 */
using Fluent;
using MiraLor;
using MiraLor.CommandLine.Commands;
using OfficeSuite.DependencyInjection;
using MiraLor.Exceptions;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace PDFCommon.CommandLine.Commands
{
    public class OpenFileCommandBase : IStartupCommand
    {
        protected string filePath;
        protected MSWindow window;

        private readonly IRecoveryFilesManager recoveryFilesManager;

        public OpenFileCommandBase(string filePath, MSWindow window, IRecoveryFilesManager recoveryFilesManager)
        {
            this.filePath = filePath;
            this.window = window;

            this.recoveryFilesManager = recoveryFilesManager;
        }

        public virtual async Task Execute()
        {
            try
            {
                await this.window.OpenOrRecoverLocalFile(this.filePath, true);
            }
            catch (OpenFilesManagerException exception)
            {
                new RecoveryFilesManagerLoadingFailedHandler(this.recoveryFilesManager).Handle(exception);

                // Rethrows after handling, so callers such as OpenFileCommand still see the
                // failure.
                throw;
            }
        }
    }

    public class OpenFileCommand : OpenFileCommandBase
    {
        public OpenFileCommand(string filePath, MSWindow window, IRecoveryFilesManager recoveryFilesManager)
            : base(filePath, window, recoveryFilesManager)
        {
        }
        
        /// <summary>
        /// Any exception from opening, of any type, ends with the window closing; the returned task
        /// then completes normally, so the caller gets no error.
        /// </summary>
        public override async Task Execute()
        {
            try
            {
                await base.Execute();
            }
            catch
            {
                this.window.Close();
            }
        }
    }
}
