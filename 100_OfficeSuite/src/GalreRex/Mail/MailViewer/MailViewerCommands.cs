/*
 * Declares three static WPF routed commands owned by this type, and for each viewer holds print,
 * select-all and copy command objects built around the MailViewer given to the constructor.
 */
using System.Windows.Input;
using GalreRex.Mail.Cef.Commands;

namespace GalreRex.Mail.MailViewer
{
    public class MailViewerCommands
    {
        public static readonly RoutedCommand Copy = new RoutedCommand("CopyCommand", typeof(MailViewerCommands));
        public static readonly RoutedCommand SelectAll = new RoutedCommand("SelectAllCommand", typeof(MailViewerCommands));
        public static readonly RoutedCommand Print = new RoutedCommand("PrintCommand", typeof(MailViewerCommands));

        /// <summary>
        /// All three command objects get the same viewer reference, and the properties are only set
        /// here.
        /// </summary>
        public MailViewerCommands(MailViewer mailViewer)
        {
            PrintCommand = new PrintCommand(mailViewer);
            SelectAllCommand = new SelectAllCommand(mailViewer);
            CopyCommand = new CopyCommand(mailViewer);
        }

        public PrintCommand PrintCommand { get; private set; }

        public SelectAllCommand SelectAllCommand { get; private set; }

        public CopyCommand CopyCommand { get; private set; }

    }
}
