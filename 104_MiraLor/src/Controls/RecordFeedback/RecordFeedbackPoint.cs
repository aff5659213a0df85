/*
 * Value-compared record holding a Moniker string and its Text.
 */
namespace MiraLor.Controls.RecordFeedback
{
	public sealed record RecordFeedbackPoint
	(
		string Moniker,
		string Text
	);
}
