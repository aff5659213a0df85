using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

#if !NET_CORE
#endif

using PDF;

namespace PDF.Controls
{
	public class PagePresentationViewEventArgs : EventArgs
	{
		public PagePresentationViewEventArgs(PagePresentationView view)
		{
			View = view;
		}

		public PagePresentationView View { get; private set; }
	}
}
