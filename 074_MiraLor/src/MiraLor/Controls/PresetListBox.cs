/*
 * List box with a fixed default automation ID whose mouse-button handler closes the drop-down
 * button holding the clicked element.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Controls;
using MiraLor.Utils;

namespace MiraLor.Controls;

public partial class PresetListBox : ListBox
{
   static PresetListBox()
   {
      AutomationProperties.AutomationIdProperty.OverrideMetadata(
         typeof(PresetListBox), new System.Windows.FrameworkPropertyMetadata("PresetList"));
   }

   public PresetListBox()
   {
      InitializeComponent();
   }

   private void Glows_SelectionChanged(object sender, MouseButtonEventArgs e)
   {
      // A sender that is not a FrameworkElement, or a null lookup result, leaves any drop-down
      // open.
      var dropDown = sender is System.Windows.FrameworkElement item ? item.Parent<DropDownButton>() : null;
      if (dropDown != null)
      {
         dropDown.IsOpen = false;
      }
   }
}
