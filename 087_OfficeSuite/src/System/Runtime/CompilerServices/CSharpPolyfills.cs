#pragma warning disable
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
	internal sealed partial class RefSafetyRulesAttribute : Attribute
	{
		public readonly int Version;

		/// <summary>
		/// The compiler emits this on modules; netstandard2.0 lacks the type, so an internal copy
		/// supplies it.
		/// </summary>
		public RefSafetyRulesAttribute(int version) =>
			Version = version;
	}
}

namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : System.Attribute
	{
		public EmbeddedAttribute()
		{
		}
	}
}

namespace System.Runtime.CompilerServices
{
	internal sealed class IsReadOnlyAttribute : Attribute
	{
		public IsReadOnlyAttribute() { }
	}
}
