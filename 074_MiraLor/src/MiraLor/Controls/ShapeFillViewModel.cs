/*
 * Drives shape fill editing by exposing picture and pattern sub-view-models over one editor, and
 * refreshes the one that matches whenever the fill type changes.
 */
using System.Linq;
using DocumentLibrary;
using MiraLor.FileSystemIO;

namespace MiraLor.Controls
{
    public class ShapeFillViewModel : BaseShapeFillPropertiesViewModel<IShapeEditor>
    {
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Each read builds a new instance, so a change notification hands bindings a fresh one.
        /// </summary>
        public PictureFillViewModel<IShapeEditor> Picture => new PictureFillViewModel<IShapeEditor>(Implementer, fileSystem);
        public PatternFillViewModel<IShapeEditor> Pattern => new PatternFillViewModel<IShapeEditor>(Implementer);

        public ShapeFillViewModel(IShapeGenericEdit<IShapeEditor> implementer, IFileSystem fileSystem) : base(implementer)
        {
            this.fileSystem = fileSystem;
        }

        protected override void OnFillTypeChanged()
        {
            base.OnFillTypeChanged();
            // Any fill type outside the picture set refreshes Pattern, whatever that type is.
            if (PictureFillViewModel<IShapeEditor>.PICTURE_TYPES.Contains(FillType))
            {
                NotifyPropertyChanged(nameof(Picture));
            }
            else
            {
                NotifyPropertyChanged(nameof(Pattern));
            }
        }
    }
}
