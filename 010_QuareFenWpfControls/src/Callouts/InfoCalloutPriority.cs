/*
 * Ranks info callouts from Lowest (0) up to Highest (4).
 */
namespace QuareFen.Wpf.Controls.Callouts;

public enum InfoCalloutPriority
{
	Lowest = 0,
	Low = 1,
	Normal = 2,
	High = 3,
	Highest = 4
}
