/*
 * Opens a link through a view that implements ISupportOpenLink. A non-empty string parameter is
 * transformed by ShellUrlTransformer and opened directly. Otherwise the view's single selected
 * link is fetched asynchronously and its HRef is opened. CanExecute checks the same two sources in
 * the opposite order. Execute does not await the work but passes the task to Forget with the
 * logger.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using OfficeSuite.Cef;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class OpenLinkCommand : ICommand
    {
        private readonly ILogger logger;
        private readonly Interfaces.ISupportOpenLink htmlView;

        public OpenLinkCommand(ILogger logger, Interfaces.ISupportOpenLink htmlView)
        {
            this.logger = logger;
            this.htmlView = htmlView;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // One selected link enables the command whatever the parameter is. Otherwise the
            // parameter must survive the transformation and parse as a relative or absolute URI.
            bool canExecute = htmlView.SelectedLinksCount == 1;
            if (!canExecute)
            {
                string url = parameter as string;
                if (url != null && !string.IsNullOrEmpty(url))
                {
					url = ShellUrlTransformer.Transform(url);
                    Uri uri;
                    if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
                    {
                        canExecute = true;
                    }
                }
            }

            return canExecute;
        }

        public void Execute(object parameter)
        {
            ExecuteInternalAsync(parameter).Forget(logger);
        }
        public async Task ExecuteInternalAsync(object parameter)
        {
            string url = parameter as string;
            if (url != null && !string.IsNullOrEmpty(url))
            {
				// Only the transformed string is opened. Unlike in CanExecute, no URI parse is
				// attempted here.
				url = ShellUrlTransformer.Transform(url);
				htmlView.OpenFocusedAnchorLink(url);
            }
            else
            {
                // Checked again because the selection can change after CanExecute runs. Without
                // exactly one link, nothing is opened.
                if (htmlView.SelectedLinksCount == 1)
                {
                    var links = await htmlView.GetSelectedLinksAsync();
                    if (links.Any())
                    {
                        // The selected link's HRef is opened without the transformation.
                        htmlView.OpenFocusedAnchorLink(links.First().HRef);
                    }
                }
            }

        }

        internal void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
