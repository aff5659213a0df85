/*
 * Code-behind that only loads the control's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;
using MiraLor.Controls;

namespace MiraLor.Controls
{
	public partial class GlowPresetPanel : UserControl
	{
		public GlowPresetPanel()
		{
			InitializeComponent();
		}
	}
}
