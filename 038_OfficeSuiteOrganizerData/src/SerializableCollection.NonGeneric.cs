/*
 * Holds the default value separator '|' as a one-element char array for subclasses and as a public
 * string.
 */
namespace OfficeSuite.Organizer.Data
{
	public class SerializableCollection
	{
		protected static readonly char[] DefaultValueSeparatorChar = new char[1]
		{
			'|'
		};

		public static readonly string DefaultValueSeparatorStr = DefaultValueSeparatorChar[0].ToString();
	}
}
