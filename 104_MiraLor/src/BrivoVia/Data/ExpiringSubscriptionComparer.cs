/*
 * Compares ExpiringSubscription fields, including the auto-renew eligibility flag, and the
 * post-expiration feature dictionaries by content; neither argument may be null.
 */
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Data;

public class ExpiringSubscriptionComparer : IEqualityComparer<ExpiringSubscription>
{
	public bool Equals(ExpiringSubscription x, ExpiringSubscription y)
	{
		if (x.ExpirationTime == y.ExpirationTime &&
		    x.HasVariableAccounts == y.HasVariableAccounts &&
		    x.NumAccounts == y.NumAccounts &&
		    x.InTrialPeriod == y.InTrialPeriod &&
		    x.Origin == y.Origin &&
		    x.EnableAutoRenewEligible == y.EnableAutoRenewEligible &&
		    EqualDictionaries(x.UserBenefitsAfterExpiration?.Features, y.UserBenefitsAfterExpiration?.Features))
		{
			return true;
		}

		return false;
	}

	public int GetHashCode(ExpiringSubscription obj)
	{
		return obj.GetHashCode();
	}
	
	/// <summary>
	/// Dictionary keys are unique, so an equal count plus every d1 pair found in d2 means both hold
	/// exactly the same pairs; a null on only one side gives false.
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
