/*
 * Abstract base giving children by count and index; IsEmpty derives from ChildrenCount.
 */
namespace PDF
{
	public abstract class FormFieldContainer
	{
		public abstract int ChildrenCount { get; }

		public abstract FormField ChildAtIndex(int index);

		public bool IsEmpty
		{
			get
			{
				return ChildrenCount == 0;
			}
		}
	}
}
