/*
 * Empty subclasses that give the enhancers distinct types to match in IsSuitable.
 */
using System.Windows.Controls;

using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Ribbon;

namespace MiraLor.ResourceManagement.ControlWrappers
{
	public class ImageButton : Button
	{

	}

	public class FluentImageDropDownButton : MSDropDownButton
	{
	}

	public class FluentDynamicSplitButton : MSRibbonSplitButton
	{
	}
}
