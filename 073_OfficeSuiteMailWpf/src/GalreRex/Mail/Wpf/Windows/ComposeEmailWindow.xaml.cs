/*
 * Hosts the email composer in a full-screen title-bar window and sends every close through an
 * observable path. Any close that starts outside Close(bool) is cancelled, then replayed on the
 * dispatcher as Close(true). That raises WindowClosing so observers can veto it before the real
 * Close runs. The isClosing flag lets the inner Close pass the Closing handler and blocks
 * re-entry. A window hook handles WM_NCCALCSIZE so the window draws no standard frame.
 */
using GalreRex.Organizer.Wpf;
using GalreRex.Organizer.Wpf.EventArguments;
using GalreRex.Organizer.Wpf.Windows;
using GalreRex.Mail.Wpf.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using GalreRex.Framework.Wpf.Prism;

namespace GalreRex.Mail.Wpf.Windows
{
    public partial class ComposeEmailWindow : TitleBarFullScreenWindow, IObservableWindow
    {
        private readonly MailCompositionContext context;
        private bool isClosing;

        public event EventHandler<WindowClosingEventArgs> WindowClosing;


        public ComposeEmailWindow(MailCompositionContext context)
        {
            InitializeComponent();
            CacheTarget = null;
            this.context = context;
            emailComposer.MailCompositionContext = context;
            Closing += ComposeEmailWindow_Closing;
        }

        protected virtual IntPtr HwndSourceHook(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int wmNcCalcSize = 0x0083;
            if (msg == wmNcCalcSize)
            {
                // Marking WM_NCCALCSIZE handled and returning zero makes the client area cover the
                // whole window rectangle, so no system border or caption is drawn.
                handled = true;
            }
            return IntPtr.Zero;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            var hwndSource = PresentationSource.FromVisual(this) as HwndSource;

            base.OnSourceInitialized(e);

            // Attach a window hook for instances of currently class.
            hwndSource.AddHook(new HwndSourceHook(HwndSourceHook));
        }

        private void ComposeEmailWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!isClosing)
            {
                // WPF does not allow Close to be called while the window is already closing, so
                // this close is cancelled and replayed after the handler returns.
                e.Cancel = true;

                Application.Current.Dispatcher.InvokeAsync(() => { Close(true); });
            }
        }

        public void Close(bool notifyObservers)
        {
            if (!isClosing)
            {
                try
                {
                    // Set before the inner Close so the Closing handler sees it and lets that
                    // close go through.
                    isClosing = true;

                    var cancelClose = false;
                    // With notifyObservers false, or with no subscribers, the window closes
                    // without asking anyone.
                    if (notifyObservers && WindowClosing != null)
                    {
                        var windowClosingEventArgs = new WindowClosingEventArgs();
                        WindowClosing(this, windowClosingEventArgs);
                        cancelClose = windowClosingEventArgs.Cancel;
                    }

                    if (!cancelClose)
                    {
                        Close();
                    }
                }
                finally
                {
                    // Reset in finally so a vetoed or failed close leaves the window able to close
                    // again later.
                    isClosing = false;
                }
            }
        }
    }
}
