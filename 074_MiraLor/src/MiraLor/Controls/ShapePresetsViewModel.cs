/*
 * Gallery item types that pair a preset value with its thumbnail image and image key. There is one
 * subtype for each preset family, and the effect family adds a Text property.
 */
using System.Windows.Media;
using DocumentLibrary;

namespace MiraLor.Controls
{
    public class MSPreset<T>
    {
        public T Preset { get; set; }

        public ImageSource Image { get; set; }

        public string ImageKey { get; set; }

        /// <summary>
        /// The hash comes from Preset alone, with null giving 0, so items with equal presets hash
        /// alike whatever their image.
        /// </summary>
        public override int GetHashCode()
        {
            return Preset?.GetHashCode() ?? 0;
        }
    }

    public sealed class MSPresetPattern : MSPreset<PresetPattern> { }

    public sealed class MSPresetGradient : MSPreset<int> { }

    public sealed class MSPresetTexture : MSPreset<string> { }

    public class MSPresetEffect : MSPreset<int>
    {
        public string Text { get; set; }
    }

    public sealed class MSPresetGlow : MSPresetEffect  { }

    public sealed class MSPresetShadow : MSPresetEffect { }

    public sealed class MSPresetReflection : MSPresetEffect { }

    public sealed class MSPresetSoftEdges : MSPresetEffect { }

    public sealed class MSPresetRotation : MSPresetEffect { }
}
