/*
 * Extension methods that add saving, script, permission and page-editing helpers to Document.
 * SaveAsync runs a caller-supplied SaveTask in one of two ways: directly, or from the Completed
 * event of a posted WillSaveEvent, turning that event into a task the caller can await. If the
 * save fails or is cancelled, it rolls the document back to the state captured before saving. The
 * page helpers wrap a single range in a list, or fill in a user unit of 1.0 and label-range
 * extension, before forwarding to the Document's own methods.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using PDF;
using System.Runtime.Versioning;

namespace PDF.Controls
{
    public static class DocumentExtensions
    {
        public static async Task SaveAsync(this Document document, string path,
            SaveTask saveTask, CancellationToken cancellationToken,
            IProgress<double> progress)
        {
            document.RequestSaveChanges();

            // The state id is captured after RequestSaveChanges, so this is the state that every
            // failure path below rolls back to.
            var originalId = document.CurrentStateId;

            // Without interactive features, no WillSaveEvent is posted and scripts are not paused.
            // The save runs inline, and any exception, cancellation included, is rethrown after
            // the rollback.
            if (!document.InteractiveFeaturesEnabled)
            {
                try
                {
                    await saveTask(document, path, cancellationToken, progress);
                }
                catch
                {
                    document.RollBackState(originalId);
                    throw;
                }
                return;
            }

            // The posted event finishes later in its Completed handler, so this source carries the
            // outcome back to the awaiting caller.
            var tcs = new TaskCompletionSource();

            WillSaveEvent beginSave = new(document);
            beginSave.Completed += async (s, e) =>
            {
                document.PauseScripts();

                // On success, ResumeScripts in the finally block runs before SetResult. On
                // cancellation or failure, the task source is completed inside the catch and
                // scripts resume afterwards.
                try
                {
                    await saveTask(document, path, cancellationToken, progress);
                }
                catch (OperationCanceledException)
                {
                    document.RollBackState(originalId);

                    tcs.SetCanceled();
                    return;
                }
                catch (Exception ex)
                {
                    document.RollBackState(originalId);
                    tcs.SetException(ex);
                    return;
                }
                finally
                {
                    document.ResumeScripts();
                }

                tcs.SetResult();
            };

            // The Completed handler is attached before posting, so it is in place whenever the
            // event finishes.
            document.Post(beginSave);

            await tcs.Task;
        }

        [SupportedOSPlatform("windows10.0.10240")]
        static async Task EmbedAnnotationsAnSaveAsync(Document document, string path, bool embedAnnotations,
            SaveTask saveTask, CancellationToken cancellationToken,
            IProgress<double> progress)
        {
            // Fields are locked when the document cannot be saved as a writable form, before any
            // embedding or saving takes place.
            if (document.CanSaveWritableForm == false)
                document.Form.LockFields();

            // When embedding runs, progress is split in halves: embedding reports value/2 and the
            // save maps its value into the rest. For example, save progress 0.4 after embedding
            // reports 0.5 + 0.5 × 0.4 = 0.7. With no embedding, currentProgress stays 0 and save
            // progress passes through unchanged.
            float currentProgress = 0;
            if(embedAnnotations)
            {
                await document.EmbedAnnotationsAsync(new System.Collections.Generic.List<ObjectId>().AsReadOnly(), false).AsTask(cancellationToken,
                            new Progress<double>((double value) =>
                            {
                                progress?.Report(value / 2);
                            }));

                currentProgress = 0.5f;

            }
            else if (document.HasAnyIdsMarkedAsQuickSign)
            {
                await document.EmbedQuickSignAnnotationsAsync().AsTask(cancellationToken,
                    new Progress<double>((double value) =>
                    {
                        progress?.Report(value / 2);
                    }));

                currentProgress = 0.5f;
            }

            await saveTask(document, path, cancellationToken,
                new Progress<double>((double value) => { progress?.Report(currentProgress  + (1-currentProgress) * value); }));
        }

        public static async Task PauseEventsAsync(this Document document)
        {
            // Scripts are paused first so no new script starts; if one is already running, the
            // method waits until EventProcessingEnded fires.
            document.PauseScripts();

            if (!document.IsProcessingScript)
                return;

            var tcs = new TaskCompletionSource();

            var handler = new EventHandler<object>((e, a) =>
            {
                // TrySetResult is used because both this handler and the recheck below may
                // complete the same source.
                tcs.TrySetResult();
            });

            // The handler is attached after IsProcessingScript is checked, so the state is checked
            // again to observe an end that happened in between.
            document.Environment.Environment.EventProcessingEnded += handler;

            if (!document.IsProcessingScript)
                tcs.TrySetResult();

            await tcs.Task;

            // The handler stays attached until the wait is over and is removed only then.
            document.Environment.Environment.EventProcessingEnded -= handler;
        }

        public static void EvaluateScript(this Document document,
            string script, ScriptType type)
        {
            // Script types other than JS and FormCalc fall back to text/plain.
            string mimeType = "text/plain";
            switch (type)
            {
                case ScriptType.JS:
                    mimeType = "application/javascript";
                    break;

                case ScriptType.FormCalc:
                    mimeType = "application/x-formcalc";
                    break;
            }

            document.EvaluateScript(script, mimeType);
        }

        public static bool EffectivePermissionsGranted(this Document document, Permissions permissions)
        {
            // All requested flags must be set. For example, requesting bits 0x6 with effective
            // permissions 0x4 gives 0x4, which differs from 0x6, so the result is false.
            return (document.EffectivePermissions & (ulong)permissions) == (ulong)permissions;
        }

        public static async Task RemovePagesAsync(this PDF.Document document, PDF.PageRange range)
        {
            await document.RemovePagesAsync(new System.Collections.Generic.List<PDF.PageRange>() { range });
        }

        public static async Task RotatePagesAsync(this PDF.Document document, PDF.PageRange range, int degrees)
        {
            await document.RotatePagesAsync(new System.Collections.Generic.List<PDF.PageRange>() { range }, degrees);
        }

        public static int? TryGetPageNumberById(this PDF.Document document, PDF.ObjectId id)
        {
            // Any exception from the lookup is swallowed and reported as null.
            try
            {
                return document.GetPageNumberById(id);
            }
            catch { }

            return null;
        }

        public static void InsertPage(this PDF.Document document, int index, double width, double height)
        {
            // The crop box spans from the origin to (width, height). One page is inserted with
            // user unit 1.0, and the ending page-label range is extended.
            var cropBox = new PDF.Rect(new PDF.Point(0, 0),
                new PDF.Point(width, height));

            document.InsertPages(index, 1, cropBox, 1.0, true);
        }

        public static void InsertPage(this PDF.Document document, int index, PDF.Rect cropBox)
        {
            document.InsertPages(index, 1, cropBox, 1.0, true);
        }

        public static void InsertPage(this PDF.Document document, int index,
            PDF.Rect cropBox, double userUnit )
        {
            document.InsertPages(index, 1, cropBox, userUnit, true);
        }

        public static void InsertPage(this PDF.Document document, int index,
            PDF.Rect cropBox, double userUnit, bool extendEndingPageLabelsRange)
        {
            document.InsertPages(index, 1, cropBox, userUnit, extendEndingPageLabelsRange);
        }

        public static void InsertPages(this PDF.Document document, int index,
            int count, PDF.Rect cropBox, bool extendEndingPageLabelsRange)
        {
            document.InsertPages(index, count, cropBox, 1.0, extendEndingPageLabelsRange);
        }
    }
}
