/*
 * A DimensionChannel built with null arguments whose Get always returns an empty string.
 */
using MiraLor.Utils.Analytics;

namespace OfficeSuite.ApplicationLauncher
{
	internal class NullDimensionChannel : DimensionChannel
	{
		public NullDimensionChannel() : base(null, null)
		{
		}

		public override string Get()
		{
			return string.Empty;
		}
	}
}
