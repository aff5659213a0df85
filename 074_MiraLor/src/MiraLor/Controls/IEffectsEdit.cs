/*
 * Generic shape editing extended with access to a shape effects editor.
 */
using DocumentLibrary;

namespace MiraLor.Controls
{

    public interface IEffectsEdit : IShapeGenericEditBase
    {
        IShapeEffectsEditor EffectsEditor { get; }
    }
}
