/*
 * Fluent ribbon button that gives every instance the same default automation ID and takes its icon
 * from a key string.
 */
using System.Windows.Automation;
using Fluent;
using QuareFen.Wpf.Controls.Imaging;

namespace MiraLor.Controls;

public partial class AxisButton : Button
{
   static AxisButton()
   {
      AutomationProperties.AutomationIdProperty.OverrideMetadata(
         typeof(AxisButton), new System.Windows.FrameworkPropertyMetadata("AxisButton"));
   }

   public AxisButton()
   {
      InitializeComponent();
   }

   public string ImageKey
   {
      set
      {
         // Set-only: each assignment builds a new image from the key and replaces Icon.
         var image = new MsImage();
         image.Moniker = value;
         Icon = image;
      }
   }
}
