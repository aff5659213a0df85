/*
 * Selects the format Comparer uses; DataContractSerializer is its only member.
 */
namespace OfficeSuite.TagManager.Equality
{
	public enum SerializerType
	{
		DataContractSerializer,
	}
}
