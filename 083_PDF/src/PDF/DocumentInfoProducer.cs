namespace PDF
{
	// The producer entry of the information dictionary, which the split (092's
	// SplitDocumentProgressViewModel) copies from the split document to each part.
	public partial class DocumentInfo
	{
		public void SetProducer(string producer) => mDocument.SetInfoEntry("Producer", producer);
	}
}
