/*
 * Lets the user place a picture with the pointer. It loads an image file into a preview that
 * follows the mouse, and on a press asks the window's DocumentView to insert the image at that
 * point, scaled to the preview's displayed width. Instances come from CreateHandler, which reports
 * load errors through PDFApplication and returns null. Decode failures that surface later are
 * reported through the dispatcher. Once an insert task starts, the preview and bitmap are dropped
 * and a wait cursor shows until the task ends; the task is also handed to the window.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PDF;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Interaction logic for InsertPictureTouchHandler.xaml
    /// </summary>
    public partial class InsertPictureTouchHandler : UserControl
    {
        #region Constructors

        protected InsertPictureTouchHandler()
        {
            InitializeComponent();
        }

        InsertPictureTouchHandler(PDFMainWindow window, string path) : this()
        {
            InitializeComponent();

            mImage = new BitmapImage();
            mImage.BeginInit();
            // OnLoad decodes the whole file during EndInit, so the bitmap does not keep the file
            // open afterwards.
            mImage.CacheOption = BitmapCacheOption.OnLoad;
            // An invalid path throws here, and CreateHandler catches and reports the exception.
            mImage.UriSource = new Uri(path);
            mImage.DecodeFailed += OnImageDecodeFailed;
            mImage.EndInit();
            Preview.Source = mImage;

            mPath = path;
            mWindow = window;
        }

        #endregion

        #region Methods

        public static InsertPictureTouchHandler CreateHandler(PDFMainWindow window, string path)
        {
            try
            {
                return new InsertPictureTouchHandler(window, path);
            }
            catch (NotSupportedException)
            {
                // NotSupportedException is what BitmapImage throws when no decoder handles the
                // file, so it is reported as an unsupported format.
                PDFApplication.HandleError(PDFApplication.UnsupportedFormatErrorId);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }

            return null;
        }


        private void OnImageDecodeFailed(object sender, ExceptionEventArgs e)
        {
            // The report is queued on the dispatcher rather than handled inside the decode event.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                PDFApplication.HandleError(e.ErrorException, true);
            }));
        }

        #endregion

        #region UIElement

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point location = e.GetPosition(this);
            UpdatePreviewPosition(location);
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
            Point location = e.GetPosition(this);
            UpdatePreviewPosition(location);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Source is null once an insert has started, so later presses go to the base handler.
            if (Preview.Source != null)
            {
                // The scale is displayed width over pixel width: a preview drawn 200 units wide
                // for an 800-pixel image gives 0.25.
                double scaleFactor = Preview.ActualWidth / (Preview.Source as BitmapImage).PixelWidth;
                Task task = DocumentView.InsertImage(e.GetPosition(DocumentView), Path, scaleFactor);
                // A null task means no insert was started, so the preview stays and the press
                // falls through to the base handler.
                if (task != null)
                {
                    Cursor = Cursors.Wait;
                    Preview.Source = null;
                    mImage = null;
                    // The continuation runs on the captured UI context so the cursor is reset on
                    // the UI thread.
                    task.ContinueWith(Task =>
                                        {
                                            Cursor = null;
                                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    mWindow.SetPdfRunningTask(task, "PDF.InsertImage", null, null);
                    e.Handled = true;
                    return;
                }
            }

            base.OnMouseDown(e);
        }

        #endregion

        #region Properties

        protected PDF.Controls.DocumentView DocumentView
        {
            get { return mWindow.DocumentView; }
        }

        protected string Path
        {
            get { return mPath; }
        }

        #endregion

        #region Data Members

        private BitmapImage mImage;
        private string mPath;
        protected PDFMainWindow mWindow;

        #endregion

        #region Methods

        protected virtual void UpdatePreviewPosition(Point point)
        {
            Canvas.SetLeft(Preview, point.X);
            // Puts the preview's bottom-left corner at the pointer: a pointer at y = 300 with a
            // preview 100 high sets top to 200.
            Canvas.SetTop(Preview, point.Y - Preview.ActualHeight);
        }

        #endregion
    }
}
