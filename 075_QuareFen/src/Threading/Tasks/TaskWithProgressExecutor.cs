/*
 * Reports estimated progress for a task whose real progress is unknown, stepping linearly from a
 * start value toward an end value over an expected time, then reporting the end value once the
 * task finishes.
 */
namespace QuareFen.Threading.Tasks
{
    using System;
    using System.Threading.Tasks;

    public static class TaskWithProgressExecutor
    {
        public static async Task ExecuteTaskWithIncrementalProgressReporting(Task task, IProgress<float>? progressFrom0To1, float initialProgress, float endProgress, TimeSpan expectedTime, int steps = 5)
        {
            UpdateProgressForTask(task, progressFrom0To1, initialProgress, endProgress, expectedTime, steps);
            await task;
            progressFrom0To1?.Report(endProgress);
        }

        public static async Task<TResult> ExecuteTaskWithResultWithIncrementalProgressReporting<TResult>(this Task<TResult> task, IProgress<float>? progressFrom0To1, float initialProgress, float endProgress, TimeSpan expectedTime, int steps = 5)
        {
            UpdateProgressForTask(task, progressFrom0To1, initialProgress, endProgress, expectedTime, steps);
            TResult result = await task;
            progressFrom0To1?.Report(endProgress);
            return result;
        }

        /// <summary>
        /// Runs fire-and-forget alongside the awaited task and stops stepping once that task
        /// completes. Example: from 0 to 1 over 5 s with 5 steps it reports 0, 0.2, 0.4, 0.6 and
        /// 0.8 one second apart; the final 1 comes from the caller after its await.
        /// </summary>
        private static async void UpdateProgressForTask(Task task, IProgress<float>? progressFrom0To1, float initialProgress, float endProgress, TimeSpan expectedTime, int steps = 5)
        {
            float stepProgress = (endProgress - initialProgress) / steps;
            var stepTime = TimeSpan.FromMilliseconds(expectedTime.TotalMilliseconds / steps);

            float progress = initialProgress;
            for (int s = 0; s < steps; s++)
            {
                progressFrom0To1?.Report(progress);
                if (await Task.WhenAny(task, Task.Delay(stepTime)) == task)
                {
                    break;
                }
                progress += stepProgress;
            }
        }
    }
}
