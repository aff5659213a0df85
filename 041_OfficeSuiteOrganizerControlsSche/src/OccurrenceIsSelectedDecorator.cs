/*
 * Shows or hides resize handles for a selected occurrence by putting an adorner into the nearest
 * adorner layer. The decision is made in each measure pass. When DisplayMode is ResizeHandles, an
 * adorner of this kind is added if none is present; otherwise an existing one is removed. The
 * adorner gets one-way bindings to the fill brush, the container type and both resize flags, so
 * later changes here reach it and make it redraw. DisplayMode is not bound; its AffectsMeasure
 * option is what causes the measure pass that adds or removes the handles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class OccurrenceIsSelectedDecorator : Control
	{
		/// <summary>
		/// Bound one way into the adorner's property of the same name, which fills the inner circle
		/// of each handle.
		/// </summary>
		public static readonly DependencyProperty ResizeHandleFillBrushProperty =
			DependencyProperty.Register(nameof(ResizeHandleFillBrush), typeof(Brush), typeof(OccurrenceIsSelectedDecorator),
				new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender | FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		public static readonly DependencyProperty ContainerTypeProperty =
			DependencyProperty.Register(nameof(ContainerType), typeof(AppointmentsContainerType), typeof(OccurrenceIsSelectedDecorator),
				new FrameworkPropertyMetadata(AppointmentsContainerType.FullMonthsView, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		/// <summary>
		/// AffectsMeasure matters here because MeasureOverride is the only place the adorner is
		/// added or removed, so a change of mode must start a new measure pass.
		/// </summary>
		public static readonly DependencyProperty DisplayModeProperty =
			DependencyProperty.Register(nameof(DisplayMode), typeof(OccurrenceDisplayMode), typeof(OccurrenceIsSelectedDecorator),
				new FrameworkPropertyMetadata(OccurrenceDisplayMode.Default, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		/// <summary>
		/// Together with CanResizeEnd, this chooses which handles the adorner draws. Both default
		/// to false, so a new adorner draws nothing until one of them is set.
		/// </summary>
		public static readonly DependencyProperty CanResizeStartProperty =
			DependencyProperty.Register(nameof(CanResizeStart), typeof(bool), typeof(OccurrenceIsSelectedDecorator),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		public static readonly DependencyProperty CanResizeEndProperty =
			DependencyProperty.Register(nameof(CanResizeEnd), typeof(bool), typeof(OccurrenceIsSelectedDecorator),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		public Brush ResizeHandleFillBrush
		{
			get => (Brush)GetValue(ResizeHandleFillBrushProperty);
			set => SetValue(ResizeHandleFillBrushProperty, value);
		}

		public AppointmentsContainerType ContainerType
		{
			get => (AppointmentsContainerType)GetValue(ContainerTypeProperty);
			set => SetValue(ContainerTypeProperty, value);
		}

		public OccurrenceDisplayMode DisplayMode
		{
			get => (OccurrenceDisplayMode)GetValue(DisplayModeProperty);
			set => SetValue(DisplayModeProperty, value);
		}

		public bool CanResizeStart
		{
			get => (bool)GetValue(CanResizeStartProperty);
			set => SetValue(CanResizeStartProperty, value);
		}

		public bool CanResizeEnd
		{
			get => (bool)GetValue(CanResizeEndProperty);
			set => SetValue(CanResizeEndProperty, value);
		}

		public OccurrenceIsSelectedDecorator()
		{
			// The decorator takes no mouse input itself, and the adorner it creates is set the
			// same way.
			IsHitTestVisible = false;
		}

		private void RemoveResizeHandlesIfNecessary()
		{
			// GetAdornerLayer yields null when no adorner layer is found above this element, and
			// then nothing is removed.
			if (AdornerLayer.GetAdornerLayer(this) is AdornerLayer layer)
			{
				// GetAdorners gives null when the element has no adorners, hence the
				// null-conditional. Only the first adorner of this type is taken.
				var existingAdorner = layer.GetAdorners(this)?.OfType<OccurrenceIsSelectedDecoratorAdorner>().FirstOrDefault();

				if (existingAdorner is not null)
					layer.Remove(existingAdorner);
			}
		}

		private void AddResizeHandlesIfNecessary()
		{
			if (AdornerLayer.GetAdornerLayer(this) is AdornerLayer layer)
			{
				var existingAdorner = layer.GetAdorners(this)?.OfType<OccurrenceIsSelectedDecoratorAdorner>().FirstOrDefault();

				// The check keeps repeated measure passes from stacking several adorners on the
				// same element.
				if (existingAdorner is null)
				{
					existingAdorner = CreateAdorner();
					layer.Add(existingAdorner);
				}
			}
		}

		/// <summary>
		/// Creates the adorner for this element and binds its four properties one way to this
		/// decorator, so callers only ever set them here.
		/// </summary>
		private OccurrenceIsSelectedDecoratorAdorner CreateAdorner()
		{
			var adorner = new OccurrenceIsSelectedDecoratorAdorner(this);

			BindingOperations.SetBinding(adorner, OccurrenceIsSelectedDecoratorAdorner.ResizeHandleFillBrushProperty,
				new Binding() { Source = this, Path = new PropertyPath(ResizeHandleFillBrushProperty), Mode = BindingMode.OneWay });

			BindingOperations.SetBinding(adorner, OccurrenceIsSelectedDecoratorAdorner.ContainerTypeProperty,
				new Binding() { Source = this, Path = new PropertyPath(ContainerTypeProperty), Mode = BindingMode.OneWay });

			BindingOperations.SetBinding(adorner, OccurrenceIsSelectedDecoratorAdorner.CanResizeStartProperty,
				new Binding() { Source = this, Path = new PropertyPath(CanResizeStartProperty), Mode = BindingMode.OneWay });

			BindingOperations.SetBinding(adorner, OccurrenceIsSelectedDecoratorAdorner.CanResizeEndProperty,
				new Binding() { Source = this, Path = new PropertyPath(CanResizeEndProperty), Mode = BindingMode.OneWay });

			return adorner;
		}

		/// <summary>
		/// Because the adorner is added or removed here, the handles appear or vanish on the
		/// measure pass after DisplayMode changes. The base size is returned unchanged, so the
		/// handles never alter the control's own size.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Any display mode other than resize handles removes an existing adorner.
			if (DisplayMode != OccurrenceDisplayMode.ResizeHandles)
			{
				RemoveResizeHandlesIfNecessary();
			}
			else
			{
				AddResizeHandlesIfNecessary();
			}

			return base.MeasureOverride(availableSize);
		}
	}
}
