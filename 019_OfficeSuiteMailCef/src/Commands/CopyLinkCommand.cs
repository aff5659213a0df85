/*
 * Copies a link URL to the clipboard as plain text. A non-empty string parameter is passed through
 * ShellUrlTransformer and takes priority. Otherwise the view's single selected link is fetched
 * asynchronously and its HRef is copied. Execute starts this work without awaiting it and hands
 * the task and the logger to Forget.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Cef.Interfaces;
using OfficeSuite.Cef;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class CopyLinkCommand : ICommand
    {
        private readonly ILogger logger;
        private readonly HtmlView htmlView;
        private readonly IClipboard clipboard;

        public CopyLinkCommand(ILogger logger, HtmlView htmlView, IClipboard clipboard)
        {
            this.logger = logger;
            this.htmlView = htmlView;
            this.clipboard = clipboard;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Exactly one selected link enables the command without looking at the parameter. Zero
            // or several selected links fall back to checking the string parameter.
            bool canExecute = htmlView.SelectedLinksCount == 1;
            if (!canExecute)
            {
                string url = parameter as string;
                if (url != null && !string.IsNullOrEmpty(url))
                {
					url = ShellUrlTransformer.Transform(url);
                    Uri uri;
                    // The transformed text is checked, not the raw parameter. A failed parse
                    // leaves the command disabled.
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

        private async Task ExecuteInternalAsync(object parameter)
        {
            string url = parameter as string;
            if (url != null && !string.IsNullOrEmpty(url))
            {
				url = ShellUrlTransformer.Transform(url);
				clipboard.SetData(System.Windows.DataFormats.Text, url);
            }
            else
            {
                // Checked again because the selection may have changed since CanExecute ran.
                // Without exactly one link, nothing is written to the clipboard.
                if (htmlView.SelectedLinksCount == 1)
                {
                    var links = await htmlView.GetSelectedLinksAsync();
                    if (links.Any())
                    {
                        // The link's HRef is copied as it is, without the transformation that is
                        // applied to URLs passed as parameters.
                        clipboard.SetData(System.Windows.DataFormats.Text, links.First().HRef);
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
