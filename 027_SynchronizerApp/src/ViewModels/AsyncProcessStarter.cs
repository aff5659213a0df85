/*
 * Wraps an IProcessStarter so that opening a file with its associated application can be awaited.
 * Any failure is logged with the file name and then passed on to the caller.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Cloud;

namespace SynchronizerApp.ViewModels
{
    public class AsyncProcessStarter
    {
        private readonly IProcessStarter processStarter;
        private readonly ILogger logger;

        public AsyncProcessStarter(IProcessStarter processStarter, ILogger logger)
        {
            this.processStarter = processStarter;
            this.logger = logger;
        }

        public async Task OpenFileUsingAssociatedApplication(string fileName)
        {
            try
            {
                await processStarter.OpenFileUsingAssociatedApplicationAsync(fileName);
            }
            catch (Exception e)
            {
                logger.LogError($"{fileName} cannot be started", e);
                // Rethrows after logging so the caller still sees the original failure.
                throw;
            }
        }
    }
}
