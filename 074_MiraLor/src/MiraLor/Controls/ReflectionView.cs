/*
 * User control whose content is built entirely by InitializeComponent from markup.
 */
using System.Windows.Controls;

namespace MiraLor.Controls;

public partial class ReflectionView : UserControl
{
   public ReflectionView()
   {
      InitializeComponent();
   }
}
