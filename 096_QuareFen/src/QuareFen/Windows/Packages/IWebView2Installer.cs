/*
 * Installs WebView2 asynchronously.
 */
using System.Threading.Tasks;

namespace QuareFen.Windows.Packages
{
    public interface IWebView2Installer
    {
        Task InstallWebView2();
    }
}
