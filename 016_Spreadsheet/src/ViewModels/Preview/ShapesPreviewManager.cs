using System;
using System.Collections.Generic;
using System.Linq;
using Spreadsheet.ViewModels.ShapesPreview;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;

namespace Spreadsheet.ViewModels.Preview
{
    /// <summary>
    /// Keeps preview tasks by integer id. Ids count up from 0 and restart at 0 whenever the table
    /// empties, so an id identifies its task only while that task is stored.
    /// </summary>
    static class ShapesPreviewManager
    {
        private static Dictionary<int, TaskInfo> _previewTasks = new Dictionary<int, TaskInfo>();
        private static int _nextTaskId = 0;

        public static int AddTask(int delay, Spreadsheet.ViewModels.ShapesPreview.LibraryAsyncTask libTask)
        {
            return DoAddTask(delay, new ShapesPreviewTask(libTask).Execute);
        }

        /// <summary>
        /// Returns null for an unknown or already removed id.
        /// </summary>
        public static TaskInfo GetTaskInfo(int taskId)
        {
            try
            {
                return _previewTasks[taskId];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Attempts to cancel and remove a task from the queue
        /// If the task has already completed it performs cleanup
        /// </summary>
        /// <param name="taskId"></param>
        public static void CancelTask(int taskId)
        {
            try
            {
                // Cancels first, so the wait below ends as soon as the delay loop or the action
                // notices the token.
                _previewTasks[taskId].cancelationSource.Cancel();

                try
                {
                    // Blocks the calling thread until the task finishes. A continuation cancelled
                    // before it started ends as Canceled, and Wait rethrows that wrapped in
                    // AggregateException.
                    _previewTasks[taskId].t.Wait();
                }
                catch (AggregateException)
                {
                    //exceptions thrown by the task are ignored
                }
                catch (TaskCanceledException)
                {
                    //exception expected if task was canceled
                }
                catch (OperationCanceledException)
                {
                    //exception expected if task was canceled
                }
                finally
                {
                    // Runs even if Wait threw, so the source is disposed and the entry removed in
                    // every case.
                    _previewTasks[taskId].cancelationSource.Dispose();
                    _previewTasks.Remove(taskId);

                    if (_previewTasks.Count == 0)
                        _nextTaskId = 0;
                }
            }
            catch (KeyNotFoundException)
            {
            }

            CleanCompleted();
        }

        /// <summary>
        /// Attempts to cancel and remove a task from the queue
        /// Doesn't wait the task to be completed
        /// </summary>
        /// <param name="taskId"></param>
        public static void CancelTaskNoWait(int taskId)
        {
            try
            {
                // Only signals the token. The entry stays until a CleanCompleted call finds the
                // task completed.
                _previewTasks[taskId].cancelationSource.Cancel();
            }
            catch (KeyNotFoundException)
            {
            }

            CleanCompleted();
        }

        /// <summary>
        /// Cancel and removes all stored tasks
        /// </summary>
        public static void CancelAll()
        {
            // Every token is cancelled before any wait, so the tasks wind down together rather
            // than one after another.
            foreach (var tinfo in _previewTasks)
            {
                tinfo.Value.cancelationSource.Cancel();
            }
            foreach (var tinfo in _previewTasks)
            {
                try
                {
                    // Any exception, including cancellation, is ignored here; only completion
                    // matters.
                    tinfo.Value.t.Wait();
                }
                catch
                {
                }

                tinfo.Value.cancelationSource.Dispose();
            }

            _previewTasks.Clear();
            _nextTaskId = 0;
        }

        /// <summary>
        /// Releases completed tasks
        /// </summary>
        public static void CleanCompleted()
        {
            List<int> toRemove = new List<int>();

            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            foreach (var tinfo in _previewTasks)
            {
                if (tinfo.Value.t.IsCompleted)
                {
                    tinfo.Value.cancelationSource.Dispose();
                    toRemove.Add(tinfo.Key);
                }
            }

            foreach (var key in toRemove)
            {
                _previewTasks.Remove(key);
            }

            if (_previewTasks.Count == 0)
                _nextTaskId = 0;

        }

        #region Helpers

        /// <summary>
        /// Registers a task built elsewhere. The returned id is the value before the increment, for
        /// example 0 for the first task.
        /// </summary>
        private static int DoAddTask(Task task, CancellationTokenSource cts)
        {
            TaskInfo info = new TaskInfo() { t = task, cancelationSource = cts };
            _previewTasks.Add(_nextTaskId, info);

            return _nextTaskId++;
        }

        /// <summary>
        /// Implements a delay of the specified amount of milliseconds.
        /// This is done here because some delays are too small to be accurately handled by the system.
        /// Therefore we repeatedly sleep for the most accurate timing we can get for our amount and subtract
        /// each time irrespective of how long the sleep packet actually slept.
        /// </summary>
        /// <param name="milliseconds">Time delay</param>
        /// <param name="ct">Cancellation token source for the delay task</param>
        private static void DelayTask(int milliseconds, CancellationToken ct)
        {
            // Sleeps in 50 ms steps and checks the token between them. Any remainder of 50 ms or
            // less is not waited: 120 ms gives two sleeps (100 ms), and 50 ms returns at once.
            while (milliseconds > 50)
            {
                if (ct.IsCancellationRequested)
                    break;

                System.Threading.Thread.Sleep(50);
                milliseconds -= 50;
            }
        }

        /// <summary>
        /// Creates a task to be executed after a delay
        /// </summary>
        /// <param name="delay">The delay of execution</param>
        /// <param name="action">The code to execute</param>
        /// <returns></returns>
        private static int DoAddTask(int delay, Action<CancellationToken> action)
        {
            // Cleaning first may reset the counter, so the new task can receive id 0 again.
            CleanCompleted();

            TaskInfo info = new TaskInfo() { cancelationSource = new CancellationTokenSource() };
            System.Threading.CancellationToken ct = info.cancelationSource.Token;

            // The continuation is tied to the token, so if it is cancelled before the delay ends,
            // the action never runs. Otherwise the action runs, and it gets the token so it can
            // stop partway through.
            info.t = Task.Run(() => { DelayTask(delay, ct); }).ContinueWith
                    (t => { action(ct); }, ct);

            _previewTasks.Add(_nextTaskId, info);

            return _nextTaskId++;
        }

        /// <summary>
        /// Creates a task to be executed immediately
        /// </summary>
        /// <param name="action">The code to execute</param>
        /// <returns></returns>
        private static int DoAddTask(Action<CancellationToken> action)
        {
            CleanCompleted();

            TaskInfo info = new TaskInfo() { cancelationSource = new CancellationTokenSource() };
            System.Threading.CancellationToken ct = info.cancelationSource.Token;

            info.t = Task.Run(() => { action(ct); }, ct);

            _previewTasks.Add(_nextTaskId, info);

            return _nextTaskId++;
        }

        #endregion
    }
}
