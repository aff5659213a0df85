using QuareFen.BrivoVia;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt
{
    /// <summary>
    /// Interaction logic for GoPremiumUWPPromptView.xaml
    /// </summary>
    public partial class GoPremiumUWPPromptView : ResourceDictionary
    {

    }
}
