/*
 * Code-behind that only loads the control's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace MiraLor.Controls
{
	public partial class GlowView : UserControl
	{
		public GlowView()
		{
			InitializeComponent();
		}
	}
}
