/*
 * A WPF window for the switch-account dialog that implements the dialog service's IDialogWindow.
 * Each explicit interface member forwards to the matching Window or FrameworkElement member. This
 * lets the dialog service show, close, style and bind the window without knowing its concrete
 * type. The XAML is loaded once from the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.Login.SwitchAccount
{
	public class SwitchAccountDialog : TileWindow, IDialogWindow, IComponentConnector
	{
		private bool _contentLoaded;

		/// <inheritdoc />
		event RoutedEventHandler IDialogWindow.Loaded
		{
			// The cast reaches the base Window event rather than this explicit interface event,
			// which would otherwise call this accessor again and recurse.
			add
			{
				((Window)this).Loaded += value;
			}
			remove
			{
				((Window)this).Loaded -= value;
			}
		}

		/// <inheritdoc />
		event EventHandler IDialogWindow.Closed
		{
			add
			{
				((Window)this).Closed += value;
			}
			remove
			{
				((Window)this).Closed -= value;
			}
		}

		/// <inheritdoc />
		event CancelEventHandler IDialogWindow.Closing
		{
			add
			{
				((Window)this).Closing += value;
			}
			remove
			{
				((Window)this).Closing -= value;
			}
		}

		/// <inheritdoc />
		object IDialogWindow.Content
		{
			get
			{
				// Content, Owner and the events below follow the same cast-to-base pattern to
				// avoid self-recursion.
				return ((Window)this).Content;
			}
			set
			{
				((Window)this).Content = value;
			}
		}

		/// <inheritdoc />
		Window IDialogWindow.Owner
		{
			get
			{
				return ((Window)this).Owner;
			}
			set
			{
				((Window)this).Owner = value;
			}
		}

		/// <inheritdoc />
		object IDialogWindow.DataContext
		{
			get
			{
				// DataContext and Style are FrameworkElement members, hence this cast instead of
				// one to Window.
				return ((FrameworkElement)this).DataContext;
			}
			set
			{
				((FrameworkElement)this).DataContext = value;
			}
		}

		/// <inheritdoc />
		Style IDialogWindow.Style
		{
			get
			{
				return ((FrameworkElement)this).Style;
			}
			set
			{
				((FrameworkElement)this).Style = value;
			}
		}

		public SwitchAccountDialog()
		{
			InitializeComponent();
		}

		/// <inheritdoc />
		void IDialogWindow.Close()
		{
			((Window)this).Close();
		}

		/// <inheritdoc />
		void IDialogWindow.Show()
		{
			((Window)this).Show();
		}

		/// <inheritdoc />
		bool? IDialogWindow.ShowDialog()
		{
			// Returns the window's dialog result, which is null when none was set.
			return ((Window)this).ShowDialog();
		}

		/// <summary>
		/// Loads the XAML once; the _contentLoaded flag makes repeat calls do nothing.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/OfficeSuite;component/switchaccountdialog.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
		internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler)
		{
			// Builds a delegate bound to this instance for a handler given by name.
			return global::System.Delegate.CreateDelegate(delegateType, this, handler);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "10.0.0.0")]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			// Connect only marks the content as loaded; no named elements or handlers are wired
			// here.
			_contentLoaded = true;
		}
	}
}
