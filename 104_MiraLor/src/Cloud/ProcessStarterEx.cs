/*
 * Keeps the builder passed at construction; Run turns it into a URL through a caller-supplied
 * function and opens that URL with the inherited associated-application launcher.
 */
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
#pragma warning disable IDE1006 // Naming Styles
    internal class ProcessStarterEx<TBuilder> : ProcessStarter
#pragma warning restore IDE1006 // Naming Styles
    {
        private readonly TBuilder builder;

        public ProcessStarterEx(TBuilder builder) : base()
        {
            this.builder = builder;
        }

        public async Task Run(System.Func<TBuilder, string> buildUrl)
        {
            var url = buildUrl.Invoke(builder);
            await OpenFileUsingAssociatedApplicationAsync(url);
        }
    }
}
