/*
 * Two tool view models for the ink sidebar: a pen tool built on the shared brush logic, and an
 * object-selection tool that reports no color, opacity, width, reset or save support and whose
 * commit does nothing.
 */
using System.Windows.Input;
using DocumentLibrary;
using Color = System.Windows.Media.Color;
using Prism.Commands;

namespace MiraLor.Controls
{
    internal class PenBrushViewModel : InkBrushViewModel
    {
        public PenBrushViewModel(IInkEdit implementer)
            : base(implementer, InkBrushType.Pen)
        {
        }

        /// <summary>
        /// Opaque default, alpha 255 and so Opacity 100, with width 12 and unsaved.
        /// </summary>
        protected override PresetBrush DefaultBrush => new(InkBrushType.Pen, Color.FromArgb(255, 63, 81, 181), 12, false);
    }

    internal class SelectObjectsViewModel : InkToolViewModel
    {
        public SelectObjectsViewModel(IInkEdit implementer)
            : base(implementer)
        {
        }

        public override bool CanHaveColor => false;
        public override Color Color { get; set; }

        public override bool CanHaveOpacity => false;
        public override int Opacity { get; set; }

        public override bool CanHaveWidth => false;
        public override int Width { get; set; }

        public override bool CanReset => false;
        public override ICommand Reset => null;

        public override bool CanSave => false;
        public override ICommand Save => null;

        protected override void CommitTool()
        {
        }

        public bool HasSavedPens => false;
    }
}
