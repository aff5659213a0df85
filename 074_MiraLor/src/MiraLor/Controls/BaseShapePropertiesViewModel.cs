using System.Collections.Generic;
using System.Windows.Input;
using DocumentLibrary;

#nullable disable
#pragma warning disable SA1300 // Element should begin with an upper-case letter (underscored name)

namespace MiraLor.Controls
{
    /// <summary>
    /// Base for shape property dialogs. Every edit goes through Implementer, which may be null;
    /// then most members return null and the palettes fall back to defaults.
    /// </summary>
    internal abstract class BaseShapePropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets a <see cref="IShapeEditor"/> that can be passed to modal dialogs to edit the values of a currently selected drawing
        /// </summary>
        public IShapeEditor IShapeEditor
        {
            get
            {
                return this.Implementer?.IShapeEditor;
            }
        }

        /// <summary>
        /// Temporarily commits change to the shape in order to access information/ get or set properties.
        /// It generates an undo point for undo and when finished and user cancelled property change rolls it back to the original state.
        /// </summary>
        /// <param name="func">function to execute.</param>
        /// <typeparam name="R">function return type</typeparam>
        /// <returns>returns the result of the passed function</returns>
        public R ChangeShape<R>(System.Func<R> func)
        {
            // Unlike the other members there is no null check, so Implementer must be set before
            // this is called.
            return this.Implementer.ChangeShape(func);
        }

        /// <summary>
        /// Finalize change on the shape (should be used with ChangeShape). Call this method when user clicks on OK button in order to finalize change.
        /// </summary>
        public void CommitChange()
        {
            this.Implementer?.CommitChange();
        }

        /// <summary>
        /// Command to commit shape's property changes
        /// </summary>
        /// <remarks>Needs to be public explicitly, since it is used as a default command for Telerik's color picker</remarks>
        public ICommand CommitChangeCmd
        {
            get
            {
                // A new command is built on every read, and its argument is ignored.
                return new DelegateCommand((arg) =>
                {
                    this.CommitChange();
                });
            }
        }

        /// <summary>
        /// Converts DrawMLColor to ColorItem
        /// </summary>
        /// <param name="drawMLColor">Color in DrawML format</param>
        /// <returns>Color in ColorItem format</returns>
        public ColorItem ToColorItem(DrawMLColor drawMLColor)
        {
            return this.Implementer?.ToColorItem(drawMLColor);
        }

        /// <summary>
        /// Converts ColorItem to DrawMLColor
        /// </summary>
        /// <param name="colorItem">Color in ColorItem format</param>
        /// <returns>Color in DrawML format</returns>
        public DrawMLColor ToDrawMLColor(ColorItem colorItem)
        {
            return this.Implementer?.ToDrawMLColor(colorItem);
        }

        public IEnumerable<ColorItem> HeaderPaletteColors
        {
            get
            {
                // Falls back to the defaults both when there is no Implementer and when it
                // supplies no palette.
                return this.Implementer?.HeaderPaletteColors ?? DefaultColorPaletteItems.HeaderPaletteItems;
            }
        }

        public IEnumerable<ColorItem> MainPaletteColors
        {
            get
            {
                return this.Implementer?.MainPaletteColors ?? DefaultColorPaletteItems.MainPaletteItems;
            }
        }

        /// <summary>
        /// Set once in the constructor; may be null.
        /// </summary>
        protected readonly IShapeEdit Implementer;

        public BaseShapePropertiesViewModel(IShapeEdit implementer)
        {
            this.Implementer = implementer;
        }
    }
}
