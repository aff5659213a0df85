/*
 * Assertion-style helpers that compare enums, integers and a boolean; every body here is empty, so
 * each call returns without checking its arguments and never throws.
 */
using System;
namespace Firebase.Cloud.Messaging.Base
{
	public static class Check
	{
		public static void Equal(Enum val1, Enum val2)
		{
		}

		public static void Equal(long val1, long val2)
		{
		}

		public static void NotEqual(ulong val1, ulong val2, string message)
		{
		}

		public static void NotEqual(long val1, long val2)
		{
		}

		public static void GreaterOrEqual(long val1, long val2)
		{
		}

		public static void Greater(long val1, long val2)
		{
		}

		public static void IsTrue(bool condition)
		{
		}

		public static void LessOrEqual(long val1, long val2)
		{
		}
	}
}
