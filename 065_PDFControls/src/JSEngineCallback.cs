using System;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Action = System.Action;
using PDF.Controls.JavaScript;

namespace PDF.Controls
{
    /// <summary>
    /// JavaScriptEngine's callback implementation
    /// </summary>
    public class JSEngineCallback : IJSEngineCallback
    {
        /// <summary>
        /// True once cleanup was requested; further callbacks are ignored.
        /// </summary>
        private volatile bool m_bCancelled;
        /// <summary>
        /// Guards m_bCancelled. Each callback checks the flag under this lock and releases it
        /// before dispatching, so Cleanup never waits for a call already in progress.
        /// </summary>
        private object m_lock = new object();

        /// <summary>
        /// A dispatcher for running tasks on the UI thread.
        /// </summary>
        private Dispatcher mDispathcer = Dispatcher.CurrentDispatcher;
 
        /// <summary>
        /// The listener that receives the console output.
        /// </summary>
        private IJSEngineConsoleListener m_consoleListener;

        /// <summary>
        /// The listener that opens and creates documents.
        /// </summary>
        private IJSEngineAppListener m_appListener;

        /// <summary>
        /// The listener that edits form fields and is told about engine processing.
        /// </summary>
        private IJSEngineFieldListener m_fieldListener;

        /// <summary>
        /// The listener that is asked to go to another page.
        /// </summary>
        private IJSEngineDocListener m_docListener;

        /// <summary>
        /// Answers IsEditor and GetCurrentPage. While it is null, those return false and -1.
        /// </summary>
        private IJSEngineInfoProvider m_infoProvider;
            
        #region Callback functions
        
        /// <summary>
        /// Sets the listener that will receive the console output.
        /// </summary>
        /// <param name="listener"> The console listener. </param>
        public void SetConsoleListener(IJSEngineConsoleListener listener)
        {
            m_consoleListener = listener;
        }

        /// <summary>
        /// Until a listener is set, OpenDocument and NewDocument return null.
        /// </summary>
        public void SetAppListener(IJSEngineAppListener listener)
        {
            m_appListener = listener;
        }

        /// <summary>
        /// Sets the listener that will be called when a form field is to be edited.
        /// </summary>
        /// <param name="listener"> The form field listener. </param>
        public void SetFieldListener(IJSEngineFieldListener listener)
        {
            m_fieldListener = listener;
        }

        public void SetDocListener(IJSEngineDocListener listener)
        {
            m_docListener = listener;
        }

        public void SetInfoProvider(IJSEngineInfoProvider infoProvider)
        {
            m_infoProvider = infoProvider;
        }

        /// <summary>
        /// Notifies the engine that it is safe to stop all pending functions.
        /// </summary>
        public void Cleanup()
        {
            lock (m_lock)
            {
                m_bCancelled = true;
            }
        }

        public Dispatcher Dispatcher
        {
            get { return mDispathcer; }
        }

        /// <summary>
        /// Runs the action on the dispatcher thread and blocks the caller until it finishes. It
        /// does nothing after Cleanup.
        /// </summary>
        public void RunOnMainThread(IJSAction action)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return;
            }
            try
            {
                // Dispatcher.Invoke throws TaskCanceledException when the queued operation is
                // aborted, for example during dispatcher shutdown. That case is treated like a
                // cancelled call.
                Dispatcher.Invoke(action.Run);
            }
            catch (TaskCanceledException)
            {
            }
        }
    
        /// <summary>
        /// Creates a user dialog box.
        /// </summary>
        /// <param name="message"> The message in the dialog. </param>
        /// <param name="icon"> The icon to show; 0 - Error, 1 - Warning, 2 - Question, 3 - Status </param>
        /// <param name="type"> The type of dialog box; 0 - OK, 1 - OK, Cancel;
        ///  2 - Yes, No; 3 - Yes, No, Cancel </param>
        /// <param name="title"> The title of the dialog box. </param>
        public int Alert(string message, int icon, int type, string title)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return 0;
            }
            try
            {
                // Cancellation and an aborted dispatch both return 0, which OnAlert never returns.
                // OnAlert only returns 1 to 4.
                return (int) Dispatcher.Invoke(new AlertDelegate(OnAlert), message, icon, type, title);
            }
            catch (TaskCanceledException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Plays the system beep.
        /// </summary>
        /// <param name="type"> Type of dialog box from the Beep method. </param>
        public void Beep(int type)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return;
            }

            if (m_docListener != null && Dispatcher.Invoke(() => m_docListener.OnJSBeep(type)))
                return;
            // The type is ignored. The sound plays on the calling thread, without dispatching.
            SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Launches a web link.
        /// </summary>
        /// <param name="url"> The URL link. </param>
        public void LaunchURL(string url, bool newFrame)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return;
            }
            Uri uri;
            // Only absolute http, https and mailto links are launched. Every other scheme, or an
            // unparsable string, is dropped silently.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeMailto))
                return;
            try
            {
                // Process.Start hands the URI to the shell's default handler. The normalized
                // AbsoluteUri is used, not the raw string.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
            catch (System.Exception)
            {
                // Ignore the exception thrown if the process did not launch
            }
        }

        /// <summary>
        /// Opens a document through the app listener and waits until it is loaded.
        /// </summary>
        public Document OpenDocument(string path)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return null;
            }
            if (m_appListener == null)
                return null;

            // NOTE: It is important to return the loaded document -> wait
            var p = (Task<PagedDocument>)Dispatcher.Invoke(new OpenFileDelegate(m_appListener.OnJSOpenFile), path);
            // Blocks the engine thread until the listener's task completes, so the script gets a
            // loaded document. Unlike the other callbacks, an aborted dispatch or a faulted task
            // throws here. If this runs on the dispatcher thread, the task must not need that
            // thread to finish.
            p.Wait();
            return p.Result.Document;
        }

        public Document NewDocument(float nWidth, float nHeight)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return null;
            }
            if (m_appListener == null)
                return null;
            // Same blocking rules as OpenDocument.
            var p = (Task<PagedDocument>)Dispatcher.Invoke(new NewFileDelegate(m_appListener.OnJSNewFile), nWidth, nHeight);
            p.Wait();
            return p.Result.Document;
        }

        /// <summary>
        /// Invokes a form field event.
        /// </summary>
        public void EditWidget(int pageNumber, ObjectId widgetId)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return;
            }
            try
            {
                // The listener is read on the UI thread when the call runs, so a listener swapped
                // in the meantime is the one called.
                Dispatcher.Invoke((System.Action)delegate
                {
                    if (m_fieldListener != null)
                        m_fieldListener.OnJSEditWidget(pageNumber, widgetId);
                });
            }
            catch (TaskCanceledException)
            {
            }
        }


        public void GoToPage(int pageNumber)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return;
            }
            try
            {
                Dispatcher.Invoke((System.Action)delegate
                {
                    if (m_docListener != null)
                        m_docListener.OnJSGoToPage(pageNumber);
                });
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Unlike most callbacks, this has no cancellation check and no dispatch. The listener is
        /// called on the engine's thread.
        /// </summary>
        public void OnJSProcessingStarted()
        {
            if (m_fieldListener != null)
                m_fieldListener.OnJSProcessingStarted();
        }

        public void OnJSProcessingFinished()
        {
            if (m_fieldListener != null)
                m_fieldListener.OnJSProcessingFinished();
        }

        /// <summary>
        /// Returns whether the host application is an editor.
        /// </summary>
        public bool IsEditor()
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return false;
            }
            // The provider is called on the calling thread, not the dispatcher.
            if (m_infoProvider != null)
                return m_infoProvider.IsEditor();

            return false;
        }

        /// <summary>
        /// Returns the current page, or -1 if unknown.
        /// </summary>
        public int GetCurrentPage()
        {
            // Cancellation is not checked here. -1 means no provider.
            if (m_infoProvider != null)
                return m_infoProvider.GetCurrentPage();
            return -1;
        }

        /// <summary>
        /// Sends new text (results of console.println()) to be appended in the console display.
        /// </summary>
        /// <param name="result"> The new text to append. </param>
        public void UpdateConsoleResult(string result)
        {
            lock (m_lock)
            {
                if (m_bCancelled)
                    return;
            }
            try
            {
                Dispatcher.Invoke((System.Action)delegate
                {
                    if (m_consoleListener != null)
                        m_consoleListener.OnJSConsoleResultChanged(result);
                });
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Sends the exception message to the console display.
        /// </summary>
        ///<param name="exception"> Exception message. </param>
        public void OnException(string exception)
        {
            // Exception text goes through the console path, so it is dropped after Cleanup like
            // any other output.
            UpdateConsoleResult(exception);
        }
        #endregion

        #region Private members
        /// <summary>
        /// Typed delegates let Dispatcher.Invoke pass the arguments and return the boxed result.
        /// </summary>
        protected delegate int AlertDelegate(string message, int icon, int type, string title);
        protected delegate Task<PagedDocument> OpenFileDelegate(string path);
        protected delegate Task<PagedDocument> NewFileDelegate(float widht, float height);

        /// <summary>
        /// Alert method to the engine
        /// </summary>
        protected int OnAlert(string message, int icon, int type, string title)
        {
            lock (m_lock)
            {
                // Checked again because Cleanup may run between queuing this call and its
                // execution on the UI thread.
                if (m_bCancelled)
                    return 0;
            }
            int listenerResult = m_docListener?.OnJSAlert(message, icon, type, title) ?? 0;
            if (listenerResult != 0)
                return listenerResult;
            // Any type other than 1 to 3, including 0, shows only OK.
            MessageBoxButton buttons = MessageBoxButton.OK;

            switch (type)
            {
                case 1: // OKCANCEL = 1
                    buttons = MessageBoxButton.OKCancel;
                    break;
                case 2: // YESNO = 2
                    buttons = MessageBoxButton.YesNo;
                    break;
                case 3: // YESNOCANCEL = 3
                    buttons = MessageBoxButton.YesNoCancel;
                    break;
            }

            // Hand is the error icon. Any icon value other than 1 to 3 shows it.
            MessageBoxImage messageBoxImage = MessageBoxImage.Hand;

            switch (icon)
            {
                case 1: // WARNING
                    messageBoxImage = MessageBoxImage.Warning;
                    break;
                case 2: // QUESTION
                    messageBoxImage = MessageBoxImage.Question;
                    break;
                case 3: // STATUS
                    messageBoxImage = MessageBoxImage.Asterisk;
                    break;
            }

            // Modal. The engine thread stays blocked in Dispatcher.Invoke until the user answers.
            MessageBoxResult messageBoxResult = MessageBox.Show(message,
                title,
                buttons,
                messageBoxImage);

            // return value : 1: OK, 2: Cancel, 3: No, 4: Yes
            switch (messageBoxResult)
            {
                case MessageBoxResult.OK:
                    return 1;
                case MessageBoxResult.Cancel:
                    return 2;
                case MessageBoxResult.Yes:
                    return 4;
                case MessageBoxResult.No:
                    return 3;
                default:
                    // Any other result, such as None, is reported as Cancel.
                    return 2;
            }
        }
        #endregion
    }
}
