/*
 * Compares two ExpiredSubscription values field by field and their expired-benefit feature
 * dictionaries by content; x and y are dereferenced directly, so neither may be null.
 */
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Data;

public class ExpiredSubscriptionComparer : IEqualityComparer<ExpiredSubscription>
{
	public bool Equals(ExpiredSubscription x, ExpiredSubscription y)
	{
		if (x.ExpirationTime == y.ExpirationTime &&
		    x.HasVariableAccounts == y.HasVariableAccounts &&
		    x.NumAccounts == y.NumAccounts &&
		    x.WasInTrialPeriod == y.WasInTrialPeriod &&
		    x.Origin == y.Origin &&
		    EqualDictionaries(x.ExpiredBenefits?.Features, y.ExpiredBenefits?.Features))
		{
			return true;
		}

		return false;
	}

	public int GetHashCode(ExpiredSubscription obj)
	{
		return obj.GetHashCode();
	}
	
	/// <summary>
	/// Two nulls match and a single null does not. Otherwise the counts must match and Except must
	/// leave no pair, so {a:1} against {a:2} fails on the leftover (a,1).
	/// </summary>
	private bool EqualDictionaries(Dictionary<string, string>? d1, Dictionary<string, string>? d2) 
	{
		if (d1 == null && d2 == null)
		{
			return true;
		}
		
		if (d1 == null || d2 == null)
		{
			return false;
		}

		if (ReferenceEquals(d1, d2))
		{
			return true;
		}

		return d1.Count == d2.Count && !d1.Except(d2).Any();
	}

}
