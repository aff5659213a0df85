/*
 * Schedules delayed preview work on the thread pool and tracks it by integer id in a static
 * dictionary. Each task first sleeps in 50 ms steps while checking its cancellation token, and
 * then runs a ShapesPreviewTask, which gives the library that token as its drawing-cancelled flag.
 * Callers can cancel one id with or without waiting, or cancel everything. Completed entries are
 * pruned on every add and cancel, and ids restart at 0 whenever the dictionary becomes empty, so
 * ids can repeat.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TextEditing
{
    public static class ShapesPreviewManager
    {
        static Dictionary<int, TaskInfo> _previewTasks = new Dictionary<int, TaskInfo>();
        static int _nextTaskId = 0;

        static void DelayTask(int milliseconds, CancellationToken ct)
        {
            // A delay of 120 sleeps twice (at 120 and at 70) for 100 ms in total. A remainder of
            // 50 ms or less is not slept, so a delay of 50 or less returns at once.
            for (; milliseconds > 50; milliseconds -= 50)
            {
                if (ct.IsCancellationRequested)
                    break;
                Thread.Sleep(50);
            }
        }

        static int DoAddTask(int delay, Action<CancellationToken> action)
        {
            CleanCompleted();
            var taskInfo = new TaskInfo();
            taskInfo.cancelationSource = new CancellationTokenSource();
            var ct = taskInfo.cancelationSource.Token;

            // Passing ct to ContinueWith cancels the continuation if the token is signalled before
            // it starts, so action never runs after an early cancel.
            taskInfo.t = Task
                        .Run(() => DelayTask(delay, ct))
                        .ContinueWith((t) => action(ct), ct);
            _previewTasks.Add(_nextTaskId, taskInfo);

            // Returns the id the task was stored under, then advances the counter.
            return _nextTaskId++;
        }

        public static int AddTask(int delay, LibraryAsyncTask libTask)
        {
            var sp = new ShapesPreviewTask(libTask);
            return DoAddTask(delay, sp.Execute);
        }

        public static TaskInfo GetTaskInfo(int taskId)
        {
            try
            {
                return _previewTasks[taskId];
            }
            catch (KeyNotFoundException) { }
            // Unknown ids give null rather than throwing.
            return null;
        }

        public static void CancelTask(int taskId)
        {
            try
            {
                _previewTasks[taskId].cancelationSource.Cancel();
                try
                {
                    // Waiting throws when the continuation was cancelled or faulted. Those
                    // exceptions are swallowed so the cleanup in finally always runs.
                    _previewTasks[taskId].t.Wait();
                }
                catch (AggregateException) { }
                catch (TaskCanceledException) { }
                catch (OperationCanceledException) { }
                finally 
                {
                    _previewTasks[taskId].cancelationSource.Dispose();
                    _previewTasks.Remove(taskId);
                    if (_previewTasks.Count == 0)
                        _nextTaskId = 0;
                }
            }
            catch (KeyNotFoundException) {}
            CleanCompleted();
        }

        public static void CancelTaskNoWait(int taskId)
        {
            try
            {
                // Only signals cancellation. The entry stays in the dictionary until
                // CleanCompleted sees the task finished.
                _previewTasks[taskId].cancelationSource.Cancel();
            }
            catch (KeyNotFoundException) {}
            CleanCompleted();
        }

        public static void CancelAll()
        {
            // Every token is signalled before any wait, so the tasks wind down in parallel rather
            // than one after another.
            foreach (var task in _previewTasks)
                task.Value.cancelationSource.Cancel();
            foreach (var task in _previewTasks)
            {
                try
                {
                    // Tasks already cancelled are not waited on, but their sources are still
                    // disposed.
                    if (!task.Value.t.IsCanceled)
                        task.Value.t.Wait();
                }
                catch (Exception) { }
                finally { task.Value.cancelationSource.Dispose(); }
            }
            _previewTasks.Clear();
            _nextTaskId = 0;
        }

        public static void CleanCompleted()
        {
            List<int> completedTasks = new List<int>();
            foreach (var task in _previewTasks)
            {
                if (task.Value.t.IsCompleted)
                {
                    task.Value.cancelationSource.Dispose();
                    completedTasks.Add(task.Key);
                }
            }
            foreach (var taskId in completedTasks)
                _previewTasks.Remove(taskId);
            if (_previewTasks.Count == 0)
                _nextTaskId = 0;
        }
    }

    class ShapesPreviewTask : DocumentLibrary.IUIAsyncCallback
    {
        LibraryAsyncTask _libTask;
        CancellationToken _ct;

        public ShapesPreviewTask(LibraryAsyncTask libTask)
        {
            _libTask = libTask;
        }

        public void Execute(CancellationToken ct)
        {
            _ct = ct;
            // If the token is already cancelled, the library work is skipped entirely.
            if (!isDrawingCanceled())
            {
                _libTask.Execute(this);
            }
        }

        public override bool isDrawingCanceled() { return _ct.IsCancellationRequested; }
        /// <summary>
        /// Nothing happens here. Completion is tracked through the stored Task instead.
        /// </summary>
        public override void onEnd() { }
        public override bool onStart() { return !isDrawingCanceled(); }
    }

    public class TaskInfo
    {
        public Task t;
        public CancellationTokenSource cancelationSource;
    }
}
