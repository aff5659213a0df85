/*
 * Assembly-level attribute that can be applied repeatedly; its constructor ignores its argument.
 */
using System;

namespace vc.cppcli.attributes.bb {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=true)]
	class CppInlineNamespaceAttribute : Attribute {
		public CppInlineNamespaceAttribute(string inlineNamespace) {}
	}
}
