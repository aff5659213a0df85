namespace OfficeSuite.Organizer.Data;

/// <summary>
/// How a command made by a data context uses the context's SQL functions.
/// </summary>
public enum DataFunctionOptions
{
	None
}
