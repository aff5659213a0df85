using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PDF;
using PDF.Controls;
using PDF.Controls.Collections;
using PDF.Controls.Annotations;
using PDFCommon;

namespace PDFApp.Views
{
	using Action = System.Action;

	public partial class CommentsView : UserControl
	{
		#region Public Vars/Properties

		// Currently selected comment
		public ObjectId SelectedAnnotationId { get; internal set; }

		/// <summary>
		/// Specifies the <see cref="PagesCollection"/> to display as Comments.
		/// </summary>
		public static readonly DependencyProperty PagesProperty =
			DependencyProperty.Register(nameof(Pages),
				typeof(PagesCollection), typeof(CommentsView),
				new PropertyMetadata(null, OnDocumentChanged));

		public PagesCollection Pages
		{
			get => (PagesCollection)GetValue(PagesProperty);
			set => SetValue(PagesProperty, value);
		}

		private MarkupAnnotationView mActiveAnnotationView;

		/// <summary>The markup being edited in the document view: its comment is the one selected; null selects none.</summary>
		public MarkupAnnotationView ActiveAnnotationView
		{
			get => mActiveAnnotationView;
			set
			{
				mActiveAnnotationView = value;
				SelectComment(value?.PageId ?? ObjectId.InvalidObjectId, value?.AnnotationId ?? ObjectId.InvalidObjectId);
			}
		}

		#endregion

		#region private variables

		private CommentsCollection mComments = null;

		#endregion

		#region Constructor and Event Handlers

		public CommentsView()
		{
			InitializeComponent();
			// Starts with no selection; SelectionChanged compares against this, so the first real
			// selection always opens the editor.
			SelectedAnnotationId = ObjectId.InvalidObjectId;

			mComments = new CommentsCollection();
			mComments.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCommentsCollectionChanged);

			commentsList.ItemsSource = mComments;
		}

		/// <summary>
		/// Runs on any change, including Reset when Pages is replaced; clearing the selection also
		/// resets SelectedAnnotationId through SelectionChanged.
		/// </summary>
		private void OnCommentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Deselect any comment (if any) when comments collection is reset or any additions/removals are done
			commentsList.SelectedItem = null;
		}

		/// <summary>
		/// The comments collection is built once in the constructor and only re-pointed at the new
		/// pages here, so ItemsSource and the change subscription stay in place.
		/// </summary>
		private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as CommentsView).mComments.Pages = e.NewValue as PagesCollection;
		}

		public void SelectComment(ObjectId page, ObjectId annotation)
		{
			// Queued on the dispatcher so the selection is applied after pending collection
			// changes, which would otherwise clear it again.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				Comment comment = null;
				// An invalid id for either page or annotation, or a pair not in the list, clears
				// the selection.
				if (page != ObjectId.InvalidObjectId && annotation != ObjectId.InvalidObjectId)
				{
					int index = mComments.IndexOf(page, annotation);
					if (index >= 0)
					{
						comment = mComments[index];
					}
				}

				commentsList.SelectedItem = comment;
			}));
		}

		private void commentsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (commentsList.SelectedItem == null)
			{
				SelectedAnnotationId = ObjectId.InvalidObjectId;
			}
			else
			{
				var comment = (Comment)commentsList.SelectedItem;
				// Reselecting the same annotation does not reopen the editor; only a change of id
				// does.
				if (comment.AnnotationId != SelectedAnnotationId)
				{
					SelectedAnnotationId = comment.AnnotationId;

					// Open the editor on a delay so newly selected item can repaint its highlight first
					Dispatcher.BeginInvoke(new Action(() => PDFCommands.EditComment.Execute(comment, null)));
				}
			}
		}

		private void commentsList_Loaded(object sender, RoutedEventArgs e)
		{
			if (sender is ListBox lb)
			{
				// Binding the ContextMenu itself doesn't appear to work, so we bind programmatically
				var contextMenu = (ContextMenu)FindResource(PDFMainWindow.MarkupEditorMenuResourceKey);
				MiraLor.ContextPopupService.SetContextMenu(lb, contextMenu);
			}
		}

		protected override void OnPreviewStylusSystemGesture(StylusSystemGestureEventArgs e)
		{
			base.OnPreviewStylusSystemGesture(e);

			// Only touch gestures are handled here; the loop walks up from the hit element and
			// stops at the ListBox, so taps on empty space select nothing.
			if (e.SystemGesture == SystemGesture.RightTap || e.SystemGesture == SystemGesture.TwoFingerTap)
			{
				// Selecte underlying ListBoxItem for given finger/stylus tap
				// NOTE: This does not work for keyboard/shift+F10 or right-button where the current selection is always chosen instead

				// Find the ListBoxItem that was right-clicked on (if any)
				for (var o = commentsList.InputHitTest(e.GetPosition(commentsList)) as DependencyObject; o != null && o != commentsList; o = VisualTreeHelper.GetParent(o))
				{
					if (o is ListBoxItem item)
					{
						// Found it. Select it and give it focus as well to activate context menus
						item.IsSelected = true;
						item.Focus();
						break;
					}
				}
			}
		}

		#endregion
	}
}
