/*
 * Gathers the stroke sub-view-models for one shape selection, all built on the same Implementer.
 * Width, dash and arrows are held in fields and forward their property changes through
 * OnChildPropertyChanged. Compound, cap and join models are created anew on every read instead.
 * When the fill type changes to anything other than FillType.MIN_VALUE, the held children are
 * replaced and the computed ones are re-announced, so bindings pick up models that read the
 * current state.
 */
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class ShapeStrokeViewModel : BaseShapeStrokeViewModel
    {
        private WidthStrokeViewModel width;
        private DashStrokeViewModel dash;
        public ArrowsViewModel arrows;

        public WidthStrokeViewModel Width
        {
            get { return width; }
            set { SetProperty(ref width, value); }
        }

        /// <summary>
        /// Returns a new instance on every read; raising Compound's change notification is what
        /// gives views a fresh one.
        /// </summary>
        public CompoundStrokeViewModel Compound => new CompoundStrokeViewModel(Implementer);

        public DashStrokeViewModel Dash
        {
            get { return dash; }
            set { SetProperty(ref dash, value); }
        }

        public CapTypeStrokeViewModel CapType => new CapTypeStrokeViewModel(Implementer);

        public JoinTypeStrokeViewModel JoinType => new JoinTypeStrokeViewModel(Implementer);

        public ArrowsViewModel Arrows
        {
            get { return arrows; }
            set { SetProperty(ref arrows, value as ArrowsViewModel); }
        }

        public ShapeStrokeViewModel(IShapeGenericEdit<IShapeLineEditor> implementer) : base(implementer)
        {
            // The fields are set directly here, so no change notification is raised during
            // construction.
            arrows = new ArrowsViewModel(Implementer);
            arrows.PropertyChanged += OnChildPropertyChanged;
            dash = new DashStrokeViewModel(Implementer);
            dash.PropertyChanged += OnChildPropertyChanged;
            width = new WidthStrokeViewModel(Implementer);
            width.PropertyChanged += OnChildPropertyChanged;
        }

        /// <summary>
        /// False when there is no editor.
        /// </summary>
        public bool SupportsArrows => IShapeEditor?.supportsArrows() ?? false;

        protected override void OnFillTypeChanged()
        {
            base.OnFillTypeChanged();
            if (FillType != FillType.MIN_VALUE)
            {
                Width = new WidthStrokeViewModel(Implementer);
                Width.PropertyChanged += OnChildPropertyChanged;
                NotifyPropertyChanged(nameof(Compound));
                Dash = new DashStrokeViewModel(Implementer);
                Dash.PropertyChanged += OnChildPropertyChanged;
                NotifyPropertyChanged(nameof(CapType));
                NotifyPropertyChanged(nameof(JoinType));
                Arrows = new ArrowsViewModel(Implementer);
                Arrows.PropertyChanged += OnChildPropertyChanged;
            }
        }
    }
}
