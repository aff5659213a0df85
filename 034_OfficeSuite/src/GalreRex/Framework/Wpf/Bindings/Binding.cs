/*
 * Keeps a static list of attached bindings: Attach adds this instance unless the list already
 * contains it and returns it, and Detach removes it.
 */
using OfficeSuite.Framework.Wpf.Bindings;
using System.Collections.Generic;

namespace GalreRex.Framework.Wpf.Bindings
{
	public class Binding : IAttachableBinding
	{
		private static List<IBinding> AttachedSubscriptions = new List<IBinding>();

		public virtual IBinding Attach()
		{
			if (!AttachedSubscriptions.Contains(this))
			{
				AttachedSubscriptions.Add(this);
			}

			return this;
		}

		public virtual void Detach()
		{
			AttachedSubscriptions.Remove(this);
		}
	}

	public interface IAttachableBinding : IBinding
	{
		IBinding Attach();
	}
}
