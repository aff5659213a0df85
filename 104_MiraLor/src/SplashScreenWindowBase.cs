using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// The base of the programs' splash screen windows, which their factories create
    /// (MSFactoryCreater's CreateSplashScreen in the parts that name it).
    /// </summary>
    public class SplashScreenWindowBase : Window
    {
    }
}
