/*
 * Adapts the base web cart manager, passing all constructor arguments through unchanged and
 * overriding only the winback state lookup.
 */
using MiraLor.AppMode;

namespace PDFEditorApp.Utils
{
    public class UwpWebCartManager : WebCartManager
    {
        public UwpWebCartManager(WebCartMessageExecutor executor, TagManager.Configurations.IWebView2CartConfigProvider cartProvider, ApplicationMode applicationMode) 
            : base(executor, cartProvider, applicationMode)
        {
        }

        /// <summary>
        /// Returns a constant without reading any state, so every call reports notWinback.
        /// </summary>
        protected override InApps.WinbackState GetWinbackState()
        {
            return InApps.WinbackState.notWinback;
        }
    }
}
