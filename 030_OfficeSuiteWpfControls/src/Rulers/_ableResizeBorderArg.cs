/*
 * Carries a table border's index, its move delta, and whether the border is vertical.
 */
namespace OfficeSuite.Wpf.Controls.Rulers;

public class ТableResizeBorderArg
{
	public int BorderIndex
	{
		get; set;
	}

	public double Delta
	{
		get; set;
	}

	public bool VerticalBorder
	{
		get; set;
	}
}
