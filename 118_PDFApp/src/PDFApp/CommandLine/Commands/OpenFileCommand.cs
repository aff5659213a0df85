/*
 * Opens a file path given on the command line once the window's dispatcher is idle. An existing
 * path is wrapped as a local file entry and opened or recovered in the window. A path that does
 * not exist shows a localized error box, then loads the authors list and shows the file menu on
 * its Open page. Recovery-file and recent-file loading failures go to their handlers and are
 * rethrown; any other exception closes the window.
 */
using MiraLor;
using MiraLor.CommandLine.Commands;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace PDFApp.CommandLine.Commands
{
    public class OpenFileCommand : IStartupCommand
    {
        private string _argument;
        private MSWindow _window;
        private Dispatcher _dispatcher;

        public OpenFileCommand(string argument, MSWindow window, Dispatcher dispatcher)
        {
            _argument = argument;
            _window = window;
            _dispatcher = dispatcher;
        }

        public void Execute()
        {
            // The async lambda is passed as an Action, so it runs as an async void delegate: the
            // dispatcher does not wait for it, and exceptions leaving it are raised on the
            // dispatcher's context.
            _dispatcher.BeginInvoke(
                new Action(
                    async () =>
                    {
                        try
                        {
                            if (File.Exists(_argument))
                            {
                                var fileEntry = MiraLor.FileSystemInteractions.FileEntryFactory.CreateLocalFileEntry(_argument);
                                await _window.OpenOrRecoverFileEntry(fileEntry, true);
                            }
                            else
                            {
                                // Paths that do not exist land here, and so do empty or null
                                // paths, since File.Exists returns false for them.
                                var errorMessage = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("FileNotSupported"), _argument);
                                string caption = OfficeSuite.Localization.LocalizersRegistry.Localize("ErrorTitle");
                                GaldeTix.Show(errorMessage, caption,
                                                    GaldeTixButton.OK,
                                                    GaldeTixImage.Error);

                                await _window.ViewModel.Authors.InitialLoad();
                                _window.ShowFileMenu(startFileMenuItem: StartFileMenuItems.Open);
                            }
                        }
                        catch (MiraLor.Exceptions.RecoveryFilesManagerLoadingException exception)
                        {
                            new RecoveryFilesManagerLoadingFailedHandler().Handle(exception.FileName);
                            // An exception thrown inside a catch clause is not caught by the
                            // sibling catch-all below, so these two failures are rethrown with
                            // their stack trace instead of closing the window.
                            throw;
                        }
                        catch (MiraLor.Exceptions.RecentFilesLoadingException exception)
                        {
                            new MiraLor.RecentFiles.RecentFilesLoadingFailedHandler().Handle(exception.FileName);
                            throw;
                        }
                        catch
                        {
                            // Every other exception ends here and is swallowed once the window is
                            // closed.
                            _window.Close();
                        }
                    }),
                DispatcherPriority.ApplicationIdle);
        }
    }
}
