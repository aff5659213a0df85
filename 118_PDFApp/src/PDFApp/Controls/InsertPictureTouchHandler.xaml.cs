/*
 * Loads an image file into a bitmap that follows the pointer as a preview, then hands the click
 * position, file path and preview scale to the document view as an image insertion.
 * CreateLocalHnadler asks for a file and passes it to CreateHandler. CreateHandler builds the
 * handler and turns construction failures into application errors and a null result. Once an
 * insertion task starts, the preview is cleared and the window is given the task to track. Only
 * one insertion is made per handler, because later presses find no preview source and fall
 * through.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDFApp.Controls
{
    /// <summary>
    /// Interaction logic for InsertPictureTouchHandler.xaml
    /// </summary>
    public partial class InsertPictureTouchHandler : UserControl
    {
        /// <summary>
        /// Bitmap shown in the preview. It is set to null once an insertion starts.
        /// </summary>
        private BitmapImage mImage;
        private String mPath;
        protected MainWindow mWindow;

        protected InsertPictureTouchHandler()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// With OnLoad caching, the whole image is read during EndInit, so bad paths or formats
        /// throw here and reach the catch blocks in CreateHandler instead of failing later.
        /// </summary>
        private InsertPictureTouchHandler(MainWindow window, string path) : this()
        {
            InitializeComponent();
            this.mImage = new BitmapImage();
            mImage.BeginInit();
            mImage.CacheOption = BitmapCacheOption.OnLoad;
            mImage.UriSource = new Uri(path);
            // The handler is attached before EndInit so decode errors raised during initialisation
            // are also reported.
            mImage.DecodeFailed += OnImageDecodeFailed;
            mImage.EndInit();
            
            this.Preview.Source = mImage;
            this.mPath = path;
            this.mWindow = window;
            
        }

        protected PDF.Controls.DocumentView DocumentView
        {
            get { return this.mWindow.DocumentView; }
        }
        protected string Path { get { return this.mPath; } }
        
        /// <summary>
        /// Returns null after reporting the error, so callers must check for null.
        /// NotSupportedException gets the dedicated unsupported-format error; any other exception
        /// goes through the general handler.
        /// </summary>
        public static InsertPictureTouchHandler CreateHandler(MainWindow window, string path)
        {
            try
            {
                return new InsertPictureTouchHandler(window, path);
            }
            catch (System.NotSupportedException)
            {
                App.HandleError(App.UnsupportedFormatErrorId);
            }
            catch (System.Exception ex)
            {
                App.HandleError(ex, true);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or closed; otherwise it behaves like
        /// CreateHandler for the chosen file.
        /// </summary>
        public static InsertPictureTouchHandler CreateLocalHnadler(MainWindow window)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Image Files (*.jpg;*.bmp;*.png)|*.jpg;*.bmp;*.png|All files (*.*)|*.*";
            if (dlg.ShowDialog() != true)
            {
                return null;
            }

            return CreateHandler(window, dlg.FileName);
        }

        /// <summary>
        /// The error report is queued on the control's dispatcher rather than run inside the decode
        /// event.
        /// </summary>
        private void OnImageDecodeFailed(Object sender, ExceptionEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                App.HandleError(e.ErrorException, true);
            }));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.UpdatePreviewPosition(e.GetPosition(this));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Preview.Visibility = Visibility.Hidden;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Preview.Visibility = Visibility.Visible;
            this.UpdatePreviewPosition(e.GetPosition(this));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Source is null after a successful insertion, so later presses skip to base handling.
            if (Preview.Source != null)
            {
                // This is the ratio of on-screen preview width to image pixel width, so the
                // inserted picture matches the preview size. For example, a 200-wide preview of an
                // 800-pixel image gives 0.25.
                var scaleFactor = Preview.ActualWidth / (Preview.Source as BitmapImage).PixelWidth;
                var task = this.DocumentView.InsertImage(e.GetPosition(this.DocumentView), this.Path, scaleFactor);
                if (task != null)
                {
                    this.Cursor = Cursors.Wait;
                    this.Preview.Source = null;
                    this.mImage = null;
                    // The continuation runs on the UI synchronization context because it touches
                    // the Cursor property; it restores the cursor whatever the task's outcome.
                    task.ContinueWith((Task) =>
                    {
                        this.Cursor = null;
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                    this.mWindow.SetRunningTask(task);
                    e.Handled = true;
                    return;
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Puts the preview's bottom-left corner at the pointer by moving it up by its own height.
        /// It is virtual so subclasses can place it differently.
        /// </summary>
        protected virtual void UpdatePreviewPosition(Point point)
        {
            Canvas.SetLeft(this.Preview, point.X);
            Canvas.SetTop(this.Preview, point.Y - Preview.ActualHeight);
        }
    }
}
