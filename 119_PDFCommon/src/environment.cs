using System;
using System.IO;
using System.Windows.Threading;
using PDF;
using PDF.Controls;

namespace PDFCommon
{
	public class Environment : PDF.Controls.Environment
	{
		public Environment(Dispatcher dispatcher, int xObjectCacheSize, string productName) : base(dispatcher, xObjectCacheSize, productName)
		{
		}

		private const string EditorTessDataPath = @"Quarefen\PDFExtra\tessdata";
		private const string ModuleTessDataPath = @"Quarefen\OfficeSuite\tessdata";

		/// <summary>
		/// The folder sits under the per-user local application data, so each Windows user gets
		/// separate recognition data.
		/// </summary>
		public override string TesseractDir
		{
			get
			{
				string appDataCommon = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
				// The editor and the office-suite module read different tessdata folders, chosen
				// by IsEditor.
				return IsEditor ? Path.Combine(appDataCommon, EditorTessDataPath) : Path.Combine(appDataCommon, ModuleTessDataPath);
			}
		}

		public override void Log(LogLevel level, string message)
		{
			const string caption = "PDF";
			// Info and Release both go to the release log; any level not listed here is dropped.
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
	}
}
