namespace PDF
{
	/// <summary>
	/// How an optimized save recompresses images: the JPEG quality (0 to 100) and the highest
	/// resolution kept; none where the image stays as it is.
	/// </summary>
	public struct CompressionOptions
	{
		public int? JpegQuality;

		public double? MaxImageDPI;
	}
}
