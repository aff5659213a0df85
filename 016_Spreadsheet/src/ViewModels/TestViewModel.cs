/*
 * Runs debug checks of the spreadsheet engine from WPF commands: an undo/redo round trip, a reopen
 * test, opening a saved copy in Excel, and restoring a temp folder as a recovered file in a new
 * window. The undo/redo check snapshots the data after each undo and compares each snapshot with
 * the one taken at the same depth while redoing. It runs as a chain of dispatcher callbacks that
 * share _baseDCPDir, _dcpPos and _failedUndoRedoAll, and starting a new run resets that state.
 * Every chain ends in OnUndoRedoAllEnded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CommonServiceLocator;
using QuareFen.Core.Contracts;
using QuareFen.Wpf.Utils;
using MiraLor;
using MiraLor.FileSystemInteractions.XmlSerialization;
using Process = System.Diagnostics.Process;

namespace Spreadsheet.ViewModels
{
	public class TestViewModel : IBaseViewModel, INotifyPropertyChanged
	{
		public string TempDir { get; set; }

		#region IBaseViewModel Members

		private readonly IWaitCursor waitCursor;
		public TestViewModel( IWaitCursor waitCursor )
		{
			this.waitCursor = waitCursor;
		}
		/// <summary>
		/// Set by DoUndoRedoAllAndClose so that OnUndoRedoAllEnded closes the main window.
		/// </summary>
		private bool _shouldClose = false;
		private string _baseDCPDir;
		/// <summary>
		/// Snapshot depth. It rises after each undo snapshot and falls after each redo comparison,
		/// so undo and redo snapshots of the same state share a number.
		/// </summary>
		private int _dcpPos = 0;
		private bool _failedUndoRedoAll = false;
		private List<string> _undoRedoCheckPoints = new List<string>();

		/// <summary>
		/// While undo is possible, the undo phase writes u/&lt;pos&gt;.xml, advances _dcpPos,
		/// undoes and queues itself again; when nothing is left, it writes a final u snapshot and
		/// switches to redo at that depth. The redo phase goes back down, comparing
		/// r/&lt;pos&gt;.xml with u/&lt;pos&gt;.xml before each redo. With two undoable edits, u/0,
		/// u/1 and u/2 are written, then r/2, r/1 and r/0 are each compared with their u twin.
		/// </summary>
		private void DoUndoRedoAll(bool undo)
		{
            if (!ExcelLibInterop.ExcelLib.HasInstance())
			{
				OnUndoRedoAllEnded();
				return;
			}

            // Each step runs as its own dispatcher callback, so queued work from the previous undo
            // or redo runs before the next snapshot.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (undo)
                {
                    if (ExcelLibInterop.ExcelLib.CanUndo())
                    {
                        string str = this.GenerateDCPName(true);
                        // Retries the snapshot until the engine accepts it, and stops early if the
                        // engine instance goes away.
                        while (ExcelLibInterop.ExcelLib.HasInstance() && !ExcelLibInterop.ExcelLib.DataCheckPoint(str, false, MiraLor.AppConfiguration.SheetsTestVisualCheck))
                        {
                            System.Threading.Thread.Yield();
                        }

                        this._dcpPos++;
                        while (!ExcelApp.ExcelCommands.Undo.CanExecute(null, Application.Current.MainWindow))
                        {
                            System.Threading.Thread.Yield();
                        }
                        // Caps the undo phase at 1000 steps; past that, the run is marked failed
                        // and ends without further undos.
                        if (this._dcpPos > 1000)
                        {
                            _failedUndoRedoAll = true;
                            this.OnUndoRedoAllEnded();
                            return;
                        }
                        ExcelApp.ExcelCommands.Undo.Execute(null, Application.Current.MainWindow);

                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            DoUndoRedoAll(true);
                        }));
                    }
                    else
                    {
                        // Nothing is left to undo, so the fully undone state is stored at the
                        // current depth, which the redo phase compares first.
                        string str = this.GenerateDCPName(true);
                        while (ExcelLibInterop.ExcelLib.HasInstance() && !ExcelLibInterop.ExcelLib.DataCheckPoint(str, false, MiraLor.AppConfiguration.SheetsTestVisualCheck))
                        {
                            System.Threading.Thread.Yield();
                        }
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            DoUndoRedoAll(false);
                        }));
                    }
                }
                else
                {
                    if (ExcelLibInterop.ExcelLib.CanRedo())
                    {
                        string str = this.GenerateDCPName(false);
                        while (ExcelLibInterop.ExcelLib.HasInstance() && !ExcelLibInterop.ExcelLib.DataCheckPoint(str, false, MiraLor.AppConfiguration.SheetsTestVisualCheck))
                        {
                            System.Threading.Thread.Yield();
                        }
                        if (!this.CompareUndoRedos())
                        {
                            this.OnUndoRedoAllEnded();
                            return;
                        }

                        this._dcpPos--;
                        while (!ExcelApp.ExcelCommands.Redo.CanExecute(null, Application.Current.MainWindow))
                        {
                            System.Threading.Thread.Yield();
                        }
                        ExcelApp.ExcelCommands.Redo.Execute(null, Application.Current.MainWindow);
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            DoUndoRedoAll(false);
                        }));
                    }
                    else
                    {
                        // When every undo could be redone, _dcpPos is back at 0, so this final
                        // state is compared with u/0, taken before the first undo.
                        string str = this.GenerateDCPName(false);
                        while (ExcelLibInterop.ExcelLib.HasInstance() && !ExcelLibInterop.ExcelLib.DataCheckPoint(str, false, MiraLor.AppConfiguration.SheetsTestVisualCheck))
                        {
                            System.Threading.Thread.Yield();
                        }

                        if (!this.CompareUndoRedos())
                        {
                            this.OnUndoRedoAllEnded();
                            return;
                        }
                        this.OnUndoRedoAllEnded();
                    }
                }
            }));
		}

		/// <summary>
		/// Shows the result only while the engine exists, then makes WPF re-query command states
		/// and clears the failure flag for the next run.
		/// </summary>
		private void OnUndoRedoAllEnded()
		{
            if (ExcelLibInterop.ExcelLib.HasInstance())
			{
				GaldeTix.Show(_failedUndoRedoAll ? "Undo/Redo check failed" : "Undo/Redo check succeeded", "");
			}
			CommandManager.InvalidateRequerySuggested();
			_failedUndoRedoAll = false;

			if (_shouldClose)
				Application.Current.MainWindow.Close();
		}

		private void DoRunWinMerge(string expected, string actual)
		{
			var p = new Process();
			p.StartInfo.FileName = "C:\\Program Files\\WinMerge\\WinMergeU.exe";
			p.StartInfo.Arguments = "/e \"" + expected + "\" \"" + actual + "\"";
			p.StartInfo.UseShellExecute = true;
			p.Start();
		}

		/// <summary>
		/// Any text difference between u/&lt;pos&gt;.xml and r/&lt;pos&gt;.xml marks failure. An
		/// Empty answer opens a diff and asks again, Details stops the chain, and any other answer
		/// continues. A read error, such as a missing snapshot, also stops the chain.
		/// </summary>
		private bool CompareUndoRedos()
		{
			bool failed = false;
			try
			{
				string u = GenerateDCPName(true);
				string r = GenerateDCPName(false);
				var us = File.ReadAllText(u);
				var rs = File.ReadAllText(r);
				if (us != rs)
				{
					_failedUndoRedoAll = true;
					GaldeTixResult res = GaldeTixResult.Empty;
					while (res == GaldeTixResult.Empty)
					{
						res = GaldeTix.Show("Undo/Redo check failed\nDo you want to continue?", "",
							"Contine", "Stop", "ShowDetails...");
						if (res == GaldeTixResult.Details)
						{
							failed = true;
							break;
						}
						if (res == GaldeTixResult.Empty)
						{
							this.DoRunWinMerge(GenerateDCPName(true), GenerateDCPName(false));
						}
					}
				}
			}
			catch (Exception)
			{
				_failedUndoRedoAll = true;
				failed = true;
			}
			bool shouldStop = failed;
			return !shouldStop;
		}

		private string GenerateDCPName(bool undo)
		{
			var path = Path.Combine(_baseDCPDir, undo ? "u" : "r", _dcpPos.ToString() + ".xml");
			return path;
		}

		/// <summary>
		/// Clears the flag and depth, then starts the undo phase in a new GUID folder under the
		/// configured test temp folder or a default; sender and e are not read.
		/// </summary>
		internal void DoUndoRedoAll(object sender, ExecutedRoutedEventArgs e)
		{
			_failedUndoRedoAll = false;
			_dcpPos = 0;
			string tmpDir = "C:\\temp";
			if (!string.IsNullOrEmpty(AppConfiguration.SheetsTestTempDir))
				tmpDir = AppConfiguration.SheetsTestTempDir;

			_baseDCPDir = tmpDir + "\\" + Guid.NewGuid().ToString();
			DoUndoRedoAll(true);
		}

		/// <summary>
		/// destinationDir must already exist; each subfolder is created before recursing, and
		/// CopyTo without overwrite throws if a file exists.
		/// </summary>
		private void CopyDirectory(string sourceDir, string destinationDir)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDir);
			DirectoryInfo[] dirs = dir.GetDirectories();
			foreach (FileInfo file in dir.GetFiles())
			{
				var filePath = Path.Combine(destinationDir, file.Name);
				file.CopyTo(filePath);
			}
			foreach (DirectoryInfo subDir in dirs)
			{
				string tempPath = Path.Combine(destinationDir, subDir.Name);
				Directory.CreateDirectory(tempPath);
				CopyDirectory(subDir.FullName, tempPath);
			}
		}
		/// <summary>
		/// Registers a new recovery key, copies TempDir into its temp directory, then opens the
		/// file through the recover argument.
		/// </summary>
		internal void DoRestoreInNewWindow(object sender, ExecutedRoutedEventArgs e)
		{
			var recoveryService = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
			var fileKey = new NewFileKey("Recovered " + Guid.NewGuid().ToString() + ".xlsx");
			recoveryService.Add(fileKey, FileState.Recover);
			CopyDirectory(TempDir, recoveryService.GetTempDirectory(fileKey));
			MiraLor.InstanceRunner.Runner.OpenInSameModule("/recover-new-file=\"" + fileKey.FileName + "\"");
		}

		/// <summary>
		/// Two directories count as equal; otherwise both paths are read as files, so a file paired
		/// with a directory throws.
		/// </summary>
		internal bool BinCompareFiles(string actual, string expected)
		{
			if (Directory.Exists(expected) && Directory.Exists(actual))
				return true;
			return File.ReadAllBytes(actual).SequenceEqual(File.ReadAllBytes(expected));
		}

		/// <summary>
		/// Pairs actual and expected entries by array position; a count difference or any mismatch
		/// throws into the failure path. That failure dialog repeats while it returns Empty, and
		/// Details opens the diff.
		/// </summary>
		internal void CompareReopenResults(string folder)
		{
			string[] actual = Directory.GetFileSystemEntries(folder + "\\actual", "*", SearchOption.AllDirectories);
			string[] expected = Directory.GetFileSystemEntries(folder + "\\expected", "*", SearchOption.AllDirectories);
			try
			{
				if (expected.Length != actual.Length)
					throw new Exception();
				for (int i = 0; i < actual.Length; i++)
				{
					if (!BinCompareFiles(actual[i], expected[i]))
						throw new Exception();
				}
				if (GaldeTix.Show("Reopen check success", "", GaldeTixImage.Information, "Close", "ShowDetails...") == GaldeTixResult.Details)
				{
					DoRunWinMerge(folder + "\\actual", folder + "\\expected");
				}
			}
			catch (Exception)
			{
				GaldeTixResult res = GaldeTixResult.Empty;
				while (res == GaldeTixResult.Empty)
				{
					res = GaldeTix.Show("Reopen check failed", "", GaldeTixImage.Error, "Close", "ShowDetails...");
					if (res == GaldeTixResult.Details)
					{
						DoRunWinMerge(folder + "\\actual", folder + "\\expected");
					}
				}
			}
		}
		/// <summary>
		/// The engine writes the actual and expected subfolders that CompareReopenResults then
		/// reads.
		/// </summary>
		internal void DoTestReopen(object sender, ExecutedRoutedEventArgs e)
		{
			string tmpDir = "C:\\temp";
			if (!string.IsNullOrEmpty(AppConfiguration.SheetsTestTempDir))
				tmpDir = AppConfiguration.SheetsTestTempDir;
			tmpDir = tmpDir + "\\" + Guid.NewGuid().ToString();
			using (waitCursor.Begin())
			{
                ExcelLibInterop.ExcelLib.TestReopen(tmpDir);
			}
			CompareReopenResults(tmpDir);
		}
		internal void DoOpenInExcel(object sender, ExecutedRoutedEventArgs e)
		{
			string tmpDir = "C:\\temp";
			var file = tmpDir + "\\" + Guid.NewGuid().ToString() + ".xlsx";
			ViewModelsFactory.MainModel.SaveCopyAsync(file, "xlsx")
				.ContinueWith(t =>
				{
					if (t.IsFaulted)
					{
						var message = t.Exception.GetBaseException().Message;
						Application.Current.Dispatcher.BeginInvoke(new Action(() => GaldeTix.Show("Save copy failed\n" + message, "")));
						return;
					}
					if (t.IsCanceled)
						return;
					var p = new Process
					{
						StartInfo =
						{
							FileName = "excel.exe",
							Arguments = "\"" + file + "\"",
							UseShellExecute = true
						}
					};
					p.Start();
				});
		}

		internal void CanOpenInExcel(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = AppConfiguration.ShowDebugCommands;
		}

		public void Initialize(ExcelViewModel parent) {}

		public void Shutdown(ExcelViewModel parent) {}
		#endregion

		/// <summary>
		/// Passes null sender and args, which the handler ignores.
		/// </summary>
		public void DoUndoRedoAllAndClose()
		{
			_shouldClose = true;
			DoUndoRedoAll(null, null);
		}
		
		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
