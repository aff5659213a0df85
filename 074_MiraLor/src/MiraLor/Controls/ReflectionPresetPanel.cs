/*
 * User control whose content is built entirely by InitializeComponent from markup.
 */
using System.Windows.Controls;

namespace MiraLor.Controls;

public partial class ReflectionPresetPanel : UserControl
{
   public ReflectionPresetPanel()
   {
      InitializeComponent();
   }
}
