/*
 * Adapts two message-box helpers to the IDialog interface, so callers get a MessageBoxResult back.
 * In both classes the three public overloads funnel into private ShowCore methods, and the
 * two-argument overload supplies OK and an Information image. GaldeTixDontAskAgainDialog sends
 * every call through GaldeTixDontAskAgain.Show and maps that helper's own result enum onto
 * MessageBoxResult. GaldeTixDialog returns the result of GaldeTix.Show directly.
 */
using MiraLor;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;

namespace GalreRex.Organizer.Wpf
{
	/// <summary>
	/// Shows a message the user can suppress, so callers must read Yes as the don't-ask-again
	/// answer, not as a plain yes.
	/// </summary>
	public class GaldeTixDontAskAgainDialog : IDialog
	{
		public MessageBoxResult Show(string text, string caption)
		{
			return ShowCore(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		public MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			return ShowCore(text, caption, button, image);
		}

		public MessageBoxResult Show(System.Windows.Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			return ShowCore(parent, text, caption, button, image);
		}

		private MessageBoxResult ShowCore(System.Windows.Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			GaldeTixDontAskAgainResult result = GaldeTixDontAskAgain.Show(parent, text, caption, image);
			return ConvertResult(result);
		}

		private MessageBoxResult ConvertResult(GaldeTixDontAskAgainResult result)
		{
			// Maps one to one: accepted to OK, don't-ask-again to Yes, help to Help, neutral to
			// No; any other value falls to Cancelled.
			switch (result)
			{
				case GaldeTixDontAskAgainResult.MessageAccepted:
					return MessageBoxResult.OK;
				case GaldeTixDontAskAgainResult.MessageDontAskAgain:
					return MessageBoxResult.Yes;
				case GaldeTixDontAskAgainResult.MessageHelp:
					return MessageBoxResult.Help;
				case GaldeTixDontAskAgainResult.MessageNeutral:
					return MessageBoxResult.No;
				default:
					return MessageBoxResult.Cancelled;
			}
		}

		private MessageBoxResult ShowCore(string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			// Passing a null parent lets the parentless overloads share the parented path, so
			// GaldeTixDontAskAgain.Show always receives an owner argument, possibly null.
			return ShowCore(null, text, caption, button, image);
		}
	}
	/// <summary>
	/// Every overload here passes its arguments through to GaldeTix unchanged.
	/// </summary>
	public class GaldeTixDialog : IDialog
	{
		public MessageBoxResult Show(string text, string caption)
		{
			return ShowCore(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		public MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			return ShowCore(text, caption, button, image);
		}

		public MessageBoxResult Show(System.Windows.Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			return ShowCore(parent, text, caption, button, image);
		}

		private MessageBoxResult ShowCore(System.Windows.Window parent, string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			return GaldeTix.Show(parent, text, caption, button, image);
		}

		private MessageBoxResult ShowCore(string text, string caption, MessageBoxButton button, MessageBoxImage image)
		{
			// Unlike the don't-ask-again class, the parentless path calls GaldeTix's own
			// parentless overload instead of passing a null owner.
			return GaldeTix.Show(text, caption, button, image);
		}
	}
}
