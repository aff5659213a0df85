/*
 * A Button subclass with no added members; only its type sets it apart.
 */
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
	public class TitleBarButton : Button 
	{
		public TitleBarButton()
		{
		}
	}
}
