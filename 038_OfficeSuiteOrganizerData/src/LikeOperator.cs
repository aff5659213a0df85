/*
 * Where a LIKE pattern matches within the text: at the start, anywhere, or at the end.
 */
namespace OfficeSuite.Organizer.Data;

public enum LikeOperator
{
	StartsWith,
	Contains,
	EndsWith
}
