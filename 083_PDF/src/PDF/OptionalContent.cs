using System.ComponentModel;

namespace PDF
{
	/// <summary>
	/// A document's optional content (layers); its items are what the engine's observer is told of.
	/// </summary>
	public partial class OptionalContent
	{
		public partial class Item : INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// The document's layer configuration changed: any of the item's properties may have.
			/// </summary>
			internal void OnConfigurationChanged()
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
			}
		}
	}
}
