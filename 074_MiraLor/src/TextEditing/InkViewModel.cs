/*
 * View model for pen inking and ink erasing. It works through an InkEditor that a delegate
 * supplies anew on each use, for the owner index that a second delegate returns. Choosing a brush
 * or an eraser goes through edit commands built by the optional command factory and stores a
 * pending tool, and inking starts only while IsEditingInk is on. Turning IsEditingInk off ends
 * inking or leaves erase mode, and turning it on raises RequestContinue. Callers feed model-space
 * points to the subpath and erase methods, and each editor call is skipped when the delegate
 * yields null.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DocumentLibrary;
using DocumentLibrary.Api.Utility;
using MiraLor;
using MiraLor.Controls;
using MiraLor.Utils;
using TouchPoint = DocumentLibrary.TouchPoint;

namespace TextEditing
{
    public class InkViewModel : ViewModelBase, IInkEdit
    {
        public event EventHandler RequestContinue;

        public InkViewModel(
            Func<InkEditor> getInkEditor,
            Func<int> getOwnerIdx,
            Action selectObjects,
            Action willBeginInking = null,
            Action willBeginErasing = null,
            Action endedErasing = null,
            MiraLor.Commands.IEditCommandFactory editCommandFactory = null)
        {
            GetInkEditor = getInkEditor;
            GetOwnerIdx = getOwnerIdx;
            SelectObjectsF = selectObjects;
            // Missing hooks become no-op actions, so later calls need no null checks.
            WillBeginInking = willBeginInking ?? (() => { });
            WillBeginErasing = willBeginErasing ?? (() => { });
            EndedErasing = endedErasing ?? (() => { });
            this.editCommandFactory = editCommandFactory;
        }

        public bool IsEditingInk
        {
            get { return isEditingInk; }
            // The callback acts on the new value. Ending inking takes precedence over leaving
            // erase mode, so at most one of them runs.
            set { SetProperty(ref isEditingInk, value, () =>
            {
                if (!IsEditingInk)
                {
                    if (IsInking)
                        EndInking();
                    else if (PendingEraseInk)
                        StopInkErasingMode();
                }
                else
                    RequestContinue?.Invoke(this, EventArgs.Empty);
            }); }
        }
        
        #region Pen

        public PresetBrush InkBrush
        {
            set
            {
                // Null clears the pending brush directly, without the command, and leaves any
                // running ink session as it is.
                if (value == null)
                    PendingInkBrush = null;
                else
                    SetInkBrushCommand.Execute(value);
            }
        }

        #region Command

        [MiraLor.Commands.EditCommand(Name = nameof(SetInkBrushCommand), Factory = nameof(EditCommandFactory))]
        void SetInkBrush(object brush)
        {
            // A non-brush argument yields null, and then BeginInking only runs the WillBeginInking
            // hook.
            PendingInkBrush = brush as PresetBrush;
            if (IsEditingInk)
                BeginInking();
        }

        #endregion Command
        void BeginInking()
        {
            WillBeginInking();
            if (PendingInkBrush != null)
            {
                // The current session is ended first, so a brush change starts a new session with
                // the new pen settings.
                if (IsInking)
                    EndInking();
                
                BeginAndSave();
            }
        }

        void BeginAndSave()
        {
            InkEditor?.beginInking(Idx, PendingInkBrush.Type, (float)PendingInkBrush.Width, ToLibraryColorWithAlpha(PendingInkBrush.Color));
            // Recording the owner lets BeginInkSubpath detect that the owner index has changed
            // since the session began.
            CurrentOwnerIdx = Idx;
        }

        /// <summary>
        /// Copies R, G, B and A unchanged into the library color, so alpha is kept.
        /// </summary>
        static Color ToLibraryColorWithAlpha(System.Windows.Media.Color mClr) => new Color(mClr.R, mClr.G, mClr.B, mClr.A);

        public void BeginInkSubpath(Point modelPoint, float? force = null)
        {
            // When Idx no longer matches the owner the session began for, the session is ended and
            // restarted for the new owner with the pending brush before the subpath starts.
            if (IsInking && CurrentOwnerIdx != Idx)
            {
                InkEditor?.endInking();
                BeginAndSave();
            }
            InkEditor?.beginInkSubpath(TouchPointFromModelPoint(modelPoint, force));
        }

        public void AddInkPoint(Point modelPoint, float? force = null)
            => InkEditor?.addInkPoint(TouchPointFromModelPoint(modelPoint, force));

        public void EndInkSubpath() => InkEditor?.endInkSubpath();

        public void EndInking()
        {
            if (IsInking)
            {
                // An open subpath is ended before the session itself ends.
                if (InkEditor?.isCreatingInkSubpath() ?? false)
                    EndInkSubpath();
                InkEditor?.endInking();
            }
        }

        public System.Windows.Media.ImageSource DrawInk(Size shapesPixelSize, Rect shapesViewPort, System.Windows.Media.ImageSource source)
            => InkEditor?.DrawInk(Idx, shapesPixelSize, shapesViewPort, source);

        public bool IsInking => InkEditor?.isInking() ?? false;

        public void ClearInk() => ClearInk(Idx, Idx + 1);

        public void ClearInk(int fromIdx, int toIdx)
        {
            // Saved ink is cleared only while an inking session is active. Otherwise the call does
            // nothing.
            if (IsInking)
                InkEditor?.clearSavedInkForOwnerRange(fromIdx, toIdx, true);
        }

        #endregion Pen

        #region Eraser

        public PresetEraser Eraser
        {
            get { return PendingEraser; }
            set
            {
                if (value == null)
                    PendingEraser = null;
                else
                    SetEraserCommand.Execute(value);
            }
        }

        #region Command

        [MiraLor.Commands.EditCommand(Name = nameof(SetEraserCommand), Factory = nameof(EditCommandFactory))]
        void SetEraser(object eraser)
        {
            // Choosing an eraser ends any pen session, so the eraser does not run alongside an
            // open inking session.
            WillBeginErasing();
            if (IsInking)
                EndInking();
            PendingEraser = eraser as PresetEraser;
        }

        #endregion Command

        public RectF EraseInk(Point modelPoint, float? force = null)
        {
            // With no pending eraser, nothing is erased and an empty rectangle is returned.
            if (PendingEraser == null)
                return new RectF();

            var tp = TouchPointFromModelPoint(modelPoint, force);
            // The first point of a stroke opens an erase session with the pending eraser's type
            // and width. Later points only erase.
            if (!IsErasingInk)
                InkEditor?.beginInkErasing(Idx, PendingEraser.Type, PendingEraser.Width, tp);
            var redrawRect = new RectF();
            // redrawRect goes to the editor and is returned only when the editor reports an erase.
            // Otherwise an empty rectangle is returned.
            var didErase = InkEditor?.eraseInk(tp, redrawRect) ?? false;
            if (!didErase)
                return new RectF();
            return redrawRect;
        }

        bool IsErasingInk => InkEditor?.isErasingInk() ?? false;

        public bool PendingEraseInk => PendingEraser != null;

        public void EndInkErasing()
        {
            // EndedErasing runs only when an erase session was actually open.
            if (IsErasingInk)
            {
                InkEditor?.endInkErasing();
                EndedErasing();
            }
        }

        public void StopInkErasingMode()
        {
            EndInkErasing();
            // Clearing the eraser makes PendingEraseInk false, so later EraseInk calls return an
            // empty rectangle.
            PendingEraser = null;
        }

        #endregion Eraser

        TouchPoint TouchPointFromModelPoint(Point modelPoint, float? force = null){
            var point = new MSDPoint((float)modelPoint.X, (float)modelPoint.Y);
            // A force is passed to the touch point only when the caller supplied one.
            return force == null ? new TouchPoint(point) : new TouchPoint(point, force.Value);
        }

        public void SelectObjects() => SelectObjectsF();

        #region Privates

        Func<InkEditor> GetInkEditor;
        /// <summary>
        /// Evaluated on every access, so each call uses whichever editor the delegate returns at
        /// that moment.
        /// </summary>
        InkEditor InkEditor => GetInkEditor();

        readonly MiraLor.Commands.IEditCommandFactory editCommandFactory;
        /// <summary>
        /// With no factory supplied, the pass-through factory is used.
        /// </summary>
        MiraLor.Commands.IEditCommandFactory EditCommandFactory => editCommandFactory ?? MiraLor.Commands.PassThroughEditCommandFactory.Instance;

        Func<int> GetOwnerIdx;
        int Idx => GetOwnerIdx();

        Action SelectObjectsF;

        Action WillBeginInking;
        Action WillBeginErasing;
        Action EndedErasing;
        #endregion Privates

        #region Fields

        bool isEditingInk;

        PresetBrush PendingInkBrush;
        int CurrentOwnerIdx;

        PresetEraser PendingEraser;

        #endregion Fields

        #region Commands

        #region Pen command

        System.Windows.Input.ICommand __setInkBrushCommand;
        /// <summary>
        /// Built on first access and cached. The eraser command below follows the same pattern.
        /// </summary>
        public ICommand SetInkBrushCommand => __setInkBrushCommand
            ?? ( __setInkBrushCommand = EditCommandFactory.Create(new DelegateCommand(SetInkBrush))
            );

        #endregion Pen command

        #region Eraser command

        System.Windows.Input.ICommand __setEraserCommand;
        public ICommand SetEraserCommand => __setEraserCommand
            ?? (__setEraserCommand = EditCommandFactory.Create(new DelegateCommand(SetEraser))
            );

        #endregion Eraser command

        #endregion Commands
    }
}
