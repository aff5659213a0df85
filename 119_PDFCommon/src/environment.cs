/*
 * Adapts the PDF library's environment for the application. It picks the Tesseract data folder
 * under local application data according to IsEditor, and sends library log messages to the
 * application's logger by level. It also turns the script engine's callbacks into .NET events that
 * handlers run in order. For beep and alert, the handlers answer through the event args, which the
 * callback then returns to the engine.
 */
using System;
using System.IO;
using System.Windows.Threading;
using PDF;
using PDF.Controls;
using PDF.Controls.Events;
using PDF.Controls.JavaScript;

namespace PDFCommon
{
	/// <summary>
	/// Also the script engine's field and document listener: it hands the document scripts' requests on to the
	/// main window as events.
	/// </summary>
	public class Environment : PDF.Controls.Environment, IJSEngineFieldListener, IJSEngineDocListener
	{
		public Environment(Dispatcher dispatcher, int xObjectCacheSize, string productName) : base(dispatcher, xObjectCacheSize, productName)
		{
		}

		/// <summary>
		/// Relative folder names; TesseractDir roots one of them at the local application data
		/// folder.
		/// </summary>
		private const string EditorTessDataPath = @"Quarefen\PDFExtra\tessdata";
		private const string ModuleTessDataPath = @"Quarefen\OfficeSuite\tessdata";

		public override string TesseractDir
		{
			get
			{
				string appDataCommon = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
				// For example, when IsEditor is true this yields
				// LocalApplicationData\Quarefen\PDFExtra\tessdata, and otherwise the OfficeSuite
				// path.
				return IsEditor ? Path.Combine(appDataCommon, EditorTessDataPath) : Path.Combine(appDataCommon, ModuleTessDataPath);
			}
		}

		public override void Log(LogLevel level, string message)
		{
			const string caption = "PDF";
			// Info and Release both go to the release log, and any level not listed here is
			// dropped without being written.
			switch (level)
			{
				case LogLevel.Debug:
					QuareFen.Logging.Log.WriteDebug(caption, message);
					break;
				case LogLevel.Info:
				case LogLevel.Release:
					QuareFen.Logging.Log.WriteRelease(caption, message);
					break;
				case LogLevel.Error:
					QuareFen.Logging.Log.WriteError(caption, message);
					break;
			}
		}

		public event EventHandler<ActionEventArgs> Exec;

		public event EventHandler<BeepEventArgs> Beep;

		public event EventHandler<AlertEventArgs> Alert;

		public event EventHandler<EditWidgetEventArgs> EditWidget;

		public event EventHandler Print;

		public event EventHandler<GoToPageEventArgs> GoToPage;

		public event EventHandler<CannotSaveWritableEventArgs> CannotSaveWritable;

		public void OnJSEditWidget(int pageNumber, ObjectId widgetId)
		{
			EditWidget?.Invoke(this, new EditWidgetEventArgs(pageNumber, widgetId));
		}

		/// <summary>
		/// Script processing start and end are accepted without any action.
		/// </summary>
		public void OnJSProcessingStarted()
		{
		}

		public void OnJSProcessingFinished()
		{
		}

		public void OnJSGoToPage(int pageNumber)
		{
			GoToPage?.Invoke(this, new GoToPageEventArgs(pageNumber));
		}

		/// <summary>
		/// Returns whatever Handled holds after all attached handlers have run, or its initial
		/// value if none is attached.
		/// </summary>
		public bool OnJSBeep(int type)
		{
			var args = new BeepEventArgs(type);
			Beep?.Invoke(this, args);
			return args.Handled;
		}

		/// <summary>
		/// Answers 0 (not shown) unless a handler showed the alert.
		/// </summary>
		public int OnJSAlert(string message, int icon, int type, string title)
		{
			// Plain casts from the engine's integers, so values outside the enums pass through
			// unchanged.
			var args = new AlertEventArgs(message, (AlertIcon)icon, (AlertType)type, title);
			Alert?.Invoke(this, args);
			return args.Handled ? (int)args.Result : 0;
		}
	}
}
