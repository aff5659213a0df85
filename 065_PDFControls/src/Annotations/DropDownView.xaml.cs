/*
 * Shows a choice widget's drop-down list as a bitmap over the page view, and lets the keyboard,
 * the mouse and the scroll bars change or commit the highlighted option. Setting Owner starts
 * everything: it computes the list rectangle, scrolls the current option into view, sizes the
 * scroll bars and then renders. Update maps that rectangle from page space to view pixels, sizes
 * the control and has the page paint the list into a bitmap. Committing runs Field.SelectOption,
 * ReloadFieldValue and SetDirty, then closes the active editor when the field commits on selection
 * change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PDF.Controls.Annotations
{
	/// <summary>
	/// Interaction logic for DropDownView.xaml
	/// </summary>
	public partial class DropDownView : UserControl
	{
		/// <summary>
		/// Page, Widget and Update all reach through this field, so the Owner setter must run
		/// before any of them is used.
		/// </summary>
		private ComboWidget							mOwner;

		public DropDownView ()
		{
			InitializeComponent ();
            // Arrow-key component commands step the highlighted option, and the CanExecute
            // handlers stop movement at either end.
            CommandBindings.Add (new CommandBinding (ComponentCommands.MoveDown, OnMoveDown, OnCanMoveDown));
            CommandBindings.Add (new CommandBinding (ComponentCommands.MoveUp, OnMoveUp, OnCanMoveUp));
		}

        public Page Page
        {
			get { return mOwner.PagePresentationView.Presentation.Page; }
		}

        public WidgetAnnotation Widget
        {
            get { return mOwner.Annotation as WidgetAnnotation; }
        }

        internal ComboWidget Owner
        {
            get { return mOwner; }
            set
            {
				mOwner = value;

                // The rectangle is in page space, measured against the crop box, and every later
                // Page call in this class takes it.
                DropDownRect = Page.GetWidgetDropDownRect (Widget, Page.CropBox);

                if (Widget.Options > 0)
                {
                    int current = Widget.CurrentOption;
                    // An index outside the option range, such as -1 for no selection, falls back
                    // to the first option so the scroll target is valid.
                    if (current < 0 || current >= Widget.Options)
                        current = 0;

                    Page.ScrollDropDownToMakeOptionVisible (Widget, DropDownRect, current);
                }

				float viewWidth, viewHeight;
				Page.DropDownClientSize (Widget, DropDownRect, out viewWidth, out viewHeight);
				// The viewport sizes come from the visible client area, so each thumb matches the
				// shown share of the content.
				VerticalScrollBar.ViewportSize = viewHeight;
                HorizontalScrollBar.ViewportSize = viewWidth;

				float contentWidth, contentHeight;
                Page.DropDownContentSize (Widget, out contentWidth, out contentHeight);

                // The scroll range is the content beyond the view. Content 300 tall in a view 100
                // tall gives a vertical Maximum of 200.
                if (contentWidth > viewWidth)
                {
                    HorizontalScrollBar.Maximum = contentWidth - viewWidth;
                    HorizontalScrollBar.Visibility = Visibility.Visible;
                }

                if (contentHeight > viewHeight)
                {
                    VerticalScrollBar.Maximum = contentHeight - viewHeight;
                    VerticalScrollBar.Visibility = Visibility.Visible;
                }
                
                Update ();
            }
        }

		public Rect DropDownRect { get; internal set; }

        /// <summary>
        /// Update sets these to the top-left pixel of the rendered list within the page view.
        /// </summary>
        public double HorizontalOffset { get; protected set; }
        public double VerticalOffset { get; protected set; }

        public int CurrentOption
        {
            get { return Widget.CurrentOption; }
            set
            {
                // Returning early avoids re-rendering, for instance while the mouse moves within
                // one option.
                if (CurrentOption == value)
                    return;

                Widget.CurrentOption = value;
                Update ();
            }
        }

        protected ChoiceFormField Field
        {
            get {
                return (Widget != null) ? Widget.Field as ChoiceFormField : null; }
        }

        private void OnCanMoveDown (object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (CurrentOption + 1) != Field.Options;
        }

        private void OnCanMoveUp (object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentOption > 0;
        }

        private void OnMoveDown (object sender, ExecutedRoutedEventArgs e)
        {
			// An index at or past the option count restarts at 0. Any other index advances by one.
			if (CurrentOption >= Field.Options)
				CurrentOption = 0;
			else
				CurrentOption++;
        }

        private void OnMoveUp (object sender, ExecutedRoutedEventArgs e)
        {
			// An index above the count is clamped to the count first, so the decrement yields at
			// most the last option.
			if (CurrentOption > Field.Options)
				CurrentOption = Field.Options;

			CurrentOption--;
        }

        internal void Update ()
        {
            if (Page == null)
                return;

            if (Widget == null)
                return;            

            float w = (float)Owner.PagePresentationView.ActualWidth;
            float h = (float)Owner.PagePresentationView.ActualHeight;

            Matrix m = Page.MakeTransformMappingContentToRect (0, 0, w, h);

            float x1 = DropDownRect.Left;
            // Bottom and Top are paired as opposite corners. Min and Max below restore the order
            // if the mapping flips the y axis.
            float y1 = DropDownRect.Bottom;
            float x2 = DropDownRect.Right;
            float y2 = DropDownRect.Top;

            m.ConvertPoint (ref x1, ref y1);
            m.ConvertPoint (ref x2, ref y2);

			int x = (int)Math.Min (x1, x2);
			int y = (int)Math.Min (y1, y2);
			// The size is rounded to the nearest pixel: x1 10.2 and x2 50.7 give x 10 and a width
			// of 41.
			int iw = (int)(Math.Max (x1, x2) - x + 0.5);
            int ih = (int)(Math.Max (y1, y2) - y + 0.5);

			Width = iw;
			Height = ih;

            HorizontalOffset = x;
            VerticalOffset = y;

            // Shifting the transform by -x,-y puts the list's corner at the bitmap origin.
            m = Page.MakeTransformMappingContentToRect (-x, -y, w, h);

			using (Bitmap b = new Bitmap (iw, ih))
			{
                // The pixels stay locked only while the page paints into them and
                // BitmapSource.Create reads them. The stride is width times 4 bytes, matching
                // Bgra32.
                IntPtr buffer = b.LockPixels ();
				try {
					Page.LoadWidgetDropDownContent (Widget, m, DropDownRect, b, null);

					Image.Source = System.Windows.Media.Imaging.BitmapSource.Create (iw, ih, 96, 96,
						PixelFormats.Bgra32, null, buffer, b.Width * b.Height * 4, b.Width * 4);
				}
				finally {
					b.ReleasePixels ();
				}
			}
        }

        protected override void OnKeyDown (KeyEventArgs e)
        {
			Key k = e.Key;

            switch (k)
            {
            case Key.Space:
            case Key.Return:
                // Space or Return commits unless Alt is held without Control. Ctrl+Alt still
                // commits.
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != ModifierKeys.Alt)
                {
					Field.SelectOption (CurrentOption);
                    Update ();
                    Widget.ReloadFieldValue ();
                    Owner.SetDirty ();

                    if (Field.CommitOnSelectionChange)
                        Owner.PagePresentationView.DocumentView.CloseActiveEditor ();
                }
                break;
            }

            base.OnKeyDown (e);
        }

        protected override void OnMouseMove (MouseEventArgs e)
        {
            // Hover tracking is skipped over the scroll bars, so using a bar doesn't move the
            // highlight.
            if (VerticalScrollBar.InputHitTest (e.GetPosition (VerticalScrollBar)) == null
                && HorizontalScrollBar.InputHitTest (e.GetPosition (HorizontalScrollBar)) == null)
            {
                // UserPoint converts a view position into page space, the space of DropDownRect.
                Point mousePos = Owner.PagePresentationView.UserPoint (e.GetPosition (Owner.PagePresentationView));

                int option = Page.DropDownOptionByPoint (Widget, DropDownRect, mousePos);
                // A negative result means no option lies under the pointer.
                if (option >= 0)
                    CurrentOption = option;
            }

            base.OnMouseMove (e);
        }

        protected override void OnMouseDown (MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Capturing the mouse makes the matching mouse-up reach this control even if the
            // button is released elsewhere.
            CaptureMouse ();

            base.OnMouseDown (e);
        }

        protected override void OnMouseUp (MouseButtonEventArgs e)
        {
            Point mousePos = Owner.PagePresentationView.UserPoint (e.GetPosition (Owner.PagePresentationView));

            int option = Page.DropDownOptionByPoint (Widget, DropDownRect, mousePos);

            // Every mouse-up hides the list. Only a hit on an option commits; any other release
            // goes on to base handling.
            Visibility = Visibility.Collapsed;
            if (option >= 0)
            {
                e.Handled = true;

                CurrentOption = option;
                Field.SelectOption (CurrentOption);
                Widget.ReloadFieldValue ();
                Owner.SetDirty ();

                if (Field.CommitOnSelectionChange)
                    Owner.PagePresentationView.DocumentView.CloseActiveEditor ();
            }
            else
                base.OnMouseUp (e);
        }

        private void OnScroll (object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
			// Each bar scrolls its own axis and passes 0 for the other.
			if (sender == VerticalScrollBar)
			{
				Page.DropDownScrollTo (Widget, DropDownRect, 0, (float)e.NewValue);
                Update ();
			}

			if (sender == HorizontalScrollBar)
			{
				Page.DropDownScrollTo (Widget, DropDownRect, (float)e.NewValue, 0);
                Update ();
			}
        }

    }
}
