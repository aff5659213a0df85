/*
 * A single read-only flag, OptionsEnabledMode, which both IColorOptions and IFontOptions inherit.
 */
namespace MiraLor.ViewModels
{
    public interface IOptions
    {
        bool OptionsEnabledMode { get; }
    }
}
