namespace ModuleLoader
{
	/// <summary>
	/// Stands for this module: Module1 resolves the tokens of its own methods in the module that
	/// holds this class.
	/// </summary>
	internal class ThisModule
	{
	}
}
