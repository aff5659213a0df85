namespace PDF
{
	/// <summary>
	/// An RGB colour; the engine passes it packed as 0xRRGGBB.
	/// </summary>
	public struct Rgb
	{
		public byte R;

		public byte G;

		public byte B;

		public Rgb(byte r, byte g, byte b)
		{
			R = r;
			G = g;
			B = b;
		}

		public Rgb(uint packed)
		{
			R = (byte)(packed >> 16);
			G = (byte)(packed >> 8);
			B = (byte)packed;
		}
	}
}
