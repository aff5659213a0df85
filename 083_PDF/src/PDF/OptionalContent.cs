namespace PDF
{
	/// <summary>
	/// A document's optional content (layers); its items are what the engine's observer is told of.
	/// </summary>
	public partial class OptionalContent
	{
		public partial class Item
		{
		}
	}
}
