using System;

namespace QuareFen.Windows.Diagnostics
{
	/// <summary>
	/// Provides name.
	/// </summary>
	public static class ProcessRegistryCommonNameProvider
	{
		/// <summary>
		/// Gets the name.
		/// </summary>
    /// <exception cref="ArgumentException">null or empty or whitespace <paramref name="productFamilyName"/></exception>
    public static string GetName(string productFamilyName)
		{
			// Whitespace is rejected because it would yield a name differing only by blank
			// characters.
			if (string.IsNullOrWhiteSpace(productFamilyName))
			{
				throw new ArgumentException($"'{nameof(productFamilyName)}' cannot be null or whitespace.", nameof(productFamilyName));
			}

			// Example: "DraraTor" gives "process-registry2-DraraTor". Processes that build the
			// same name share one registry.
			return "process-registry2-" + productFamilyName;
		}
	}
}
