/*
 * Pairs a channel with a rate-product URL and gives it value equality: two instances are equal
 * when both strings match, two nulls included, and the hash combines both string hashes, using 0
 * for null.
 */
using QuareFen.Serialization;
using MiraLor.Utils;
using HashCode = MiraLor.Utils.HashCode;

namespace OfficeSuite.BrivoVia.Data;

[Serializable]
public class ChannelProductData
{
	public string RateProductUrl { get; set; }

	public string Channel { get; set; }


	public override bool Equals(object? obj)
	{
		return Equals(obj as ChannelProductData);
	}

	public bool Equals(ChannelProductData? other)
	{
		return other != null &&
			   Equals(this.Channel, other.Channel) &&
			   Equals(this.RateProductUrl, other.RateProductUrl);
	}

	public override int GetHashCode()
	{
		return MiraLor.Utils.HashCode.Combine((this.RateProductUrl?.GetHashCode() ?? 0), (this.Channel?.GetHashCode() ?? 0));
	}
}
