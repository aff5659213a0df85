/*
 * Keeps a panel of occurrence containers in step with the schedule view's items and selection, but
 * only while the panel is visible: becoming visible subscribes to both collections and reloads
 * from them, and becoming hidden unsubscribes and drops the loaded state. Subclasses decide which
 * occurrences belong here, split them into segments and lay them out. The base class hands out
 * containers through the generator and prepares each one in PrepareContainerForSegment. That
 * method records which container shows which segment, so later selection changes can reach
 * containers that already exist. Inline editing and drag state come from the edit handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Diagnostics;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal abstract class AppointmentsPanel : ScheduleViewPanel, IOccurrenceContainerProvider
	{
		/// <summary>
		/// Backing property for ItemsCount, defaulting to 0; nothing in this class writes it.
		/// </summary>
		public static readonly DependencyProperty ItemsCountProperty =
			DependencyProperty.Register(nameof(ItemsCount), typeof(int), typeof(AppointmentsPanel),
				new PropertyMetadata(0));

		/// <summary>
		/// Creates or reuses a container for each segment id, drawing on the detached container
		/// collection passed to the constructor.
		/// </summary>
		private readonly ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer> containerGenerator;
		private readonly EditOccurrenceHandler editOccurrenceHandler;
		/// <summary>
		/// Set once the first inline occurrence prepared in a generation pass is put into edit
		/// mode, so later inline segments in the same pass are not; cleared after each
		/// GenerateContainersForOccurrences call.
		/// </summary>
		private bool newInlineContainerFocused;
		/// <summary>
		/// Filled by PrepareContainerForSegment and read when the selection changes; only
		/// ClearOccurrenceContainerAssociations empties it.
		/// </summary>
		private OccurrenceSegmentMap occurrenceSegmentMap = new OccurrenceSegmentMap();

		/// <summary>
		/// Mirror of the view's selection, read when a container is prepared so that containers
		/// created later get the right IsSelected; replaced wholesale each time the panel becomes
		/// visible.
		/// </summary>
		private HashSet<Organizer.Common.Occurrence> selectedOccurrences =
			new HashSet<Organizer.Common.Occurrence>();

		protected AppointmentsPanel(
			ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>.DetachedItemContainerCollection
				appointmentsContainers,
			EditOccurrenceHandler editOccurrenceHandler)
		{
			containerGenerator =
				new ItemContainerGenerator<OccurrenceSegmentId, OccurrenceContainer>(this,
					appointmentsContainers);

			// Collection subscriptions are tied to visibility rather than made here, so a hidden
			// panel does no work on item or selection changes.
			IsVisibleChanged += AppointmentsPanel_IsVisibleChanged;

			this.editOccurrenceHandler = editOccurrenceHandler;
		}

		public int ItemsCount
		{
			get => (int)GetValue(ItemsCountProperty);
			set => SetValue(ItemsCountProperty, value);
		}

		public abstract ITimeSpanHitTest TimeSpanHitTest { get; }

		protected IReadOnlyCollection<Organizer.Common.Occurrence> SelectedOccurrences => selectedOccurrences;

		public abstract bool OccurrenceFilter(Organizer.Common.Occurrence occurrence);

		protected abstract IEnumerable<OccurrenceSegment> GetOccurrenceSegments(
			Organizer.Common.Occurrence occurrence);

		protected abstract void AddOccurrenceInternal(Organizer.Common.Occurrence occurrence);

		protected abstract bool RemoveOccurrenceInternal(Organizer.Common.Occurrence occurrence);

		protected abstract void ResetOccurrences();

		protected internal abstract bool ContainsOccurrence(Organizer.Common.Occurrence occurrence);

		public abstract Organizer.Common.DateTimeSpan GetResizedOccurrenceSpan(Organizer.Common.Occurrence occurrence,
			TimeBoundary boundary, Organizer.Common.DateTimeSpan slotSpan);

		protected abstract void InitializeOccurrences(
			IEnumerable<Organizer.Common.Occurrence> occurrences);

		public abstract Orientation Orientation { get; }

		public abstract TimeSpan DefaultOccurrenceDuration { get; }

		public abstract bool DefaultOccurrenceIsAllDay { get; }

		private void AppointmentsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is bool isVisible)
			{
				if (isVisible)
				{
					ScheduleView.InternalSelectedItemsChanged.CollectionChanged += SelectedItems_CollectionChanged;

					ScheduleView.InternalItemsChanged.CollectionChanged += Items_CollectionChanged;
					// Selection is captured before items are loaded and measure is invalidated, so
					// containers prepared in the next layout pass read the current selection; a
					// null Items or SelectedItems acts as empty.
					selectedOccurrences = new HashSet<Organizer.Common.Occurrence>(ScheduleView.SelectedItems ??
						Enumerable.Empty<Organizer.Common.Occurrence>());
					InitializeOccurrences(ScheduleView.Items ??
						Enumerable.Empty<Organizer.Common.Occurrence>());
					InvalidateMeasure();
				}
				else
				{
					// Unsubscribing and resetting mean a hidden panel holds no occurrences;
					// becoming visible again rebuilds everything from the view's current items.
					ScheduleView.InternalSelectedItemsChanged.CollectionChanged -= SelectedItems_CollectionChanged;

					ScheduleView.InternalItemsChanged.CollectionChanged -= Items_CollectionChanged;
					ResetOccurrences();
				}
			}
		}

		/// <summary>
		/// Added items are kept only if OccurrenceFilter accepts them, and removals touch only
		/// occurrences the panel holds. Other actions such as Replace or Move change nothing here
		/// beyond the measure invalidation at the end.
		/// </summary>
		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					foreach (var occurrence in e.NewItems.OfType<Organizer.Common.Occurrence>())
					{
						if (OccurrenceFilter(occurrence))
						{
							AddOccurrenceInternal(occurrence);
						}
					}

					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					foreach (var occurrence in e.OldItems.OfType<Organizer.Common.Occurrence>())
					{
						if (ContainsOccurrence(occurrence))
						{
							RemoveOccurrenceInternal(occurrence);
						}
					}

					break;
				}
				case NotifyCollectionChangedAction.Reset:
				{
					ResetOccurrences();
					break;
				}
			}

			InvalidateMeasure();
		}

		/// <summary>
		/// Updates existing containers through the segment map; segments without a container are
		/// skipped. The selection set is still updated in those cases, so a container prepared
		/// later picks up the state. Reset deselects every child container.
		/// </summary>
		private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				{
					foreach (var occurrence in e.NewItems.OfType<Organizer.Common.Occurrence>())
					{
						foreach (var segment in GetOccurrenceSegments(occurrence))
						{
							if (occurrenceSegmentMap.TryFindOccurrenceContainerForSegment(segment,
								out var container))
							{
								container.IsSelected = true;
							}
						}

						selectedOccurrences.Add(occurrence);
					}

					break;
				}
				case NotifyCollectionChangedAction.Remove:
				{
					foreach (var occurrence in e.OldItems.OfType<Organizer.Common.Occurrence>())
					{
						foreach (var segment in GetOccurrenceSegments(occurrence))
						{
							if (occurrenceSegmentMap.TryFindOccurrenceContainerForSegment(segment,
								out var container))
							{
								container.IsSelected = false;
							}
						}

						selectedOccurrences.Remove(occurrence);
					}

					break;
				}
				case NotifyCollectionChangedAction.Reset:
				{
					selectedOccurrences.Clear();

					foreach (var container in Children.OfType<OccurrenceContainer>())
					{
						container.IsSelected = false;
					}

					break;
				}
			}
		}

		/// <summary>
		/// With select set, the occurrence enters the selection set before AddOccurrenceInternal,
		/// so its containers come up selected when they are next prepared.
		/// </summary>
		public void AddOccurrence(Organizer.Common.Occurrence occurrence, bool select)
		{
			ContainsOccurrence(occurrence);

			if (select)
			{
				selectedOccurrences.Add(occurrence);
			}

			AddOccurrenceInternal(occurrence);
			InvalidateMeasure();
		}

		/// <summary>
		/// The selection entry is dropped whether or not the subclass reports that it removed the
		/// occurrence; the subclass result is what is returned.
		/// </summary>
		public bool RemoveOccurrence(Organizer.Common.Occurrence occurrence)
		{
			selectedOccurrences.Remove(occurrence);

			var result = RemoveOccurrenceInternal(occurrence);
			InvalidateMeasure();
			return result;
		}

		protected OccurrenceContainer GetContainerForItem(OccurrenceSegmentId occurrenceSegmentId)
		{
			return containerGenerator.GetContainerForItem(occurrenceSegmentId);
		}

		/// <summary>
		/// Order matters: the map entry is made first, any pending edit is ended before the
		/// occurrence is reassigned, the subclass override runs before IsSelected is set, and the
		/// edit or drag state is applied last.
		/// </summary>
		protected void PrepareContainerForSegment(OccurrenceContainer container, OccurrenceSegment segment)
		{
			DebugHelper.AssertWithoutMessage(container != null, "PrepareContainerForSegment");

			occurrenceSegmentMap.Associate(segment, container);
			container.ContainsStartOfOccurrence = segment.ContainsStartOfOccurrence;
			container.ContainsEndOfOccurrence = segment.ContainsEndOfOccurrence;
			// Runs before Occurrence is replaced, so an edit in progress on a reused container
			// ends against the occurrence it was editing.
			CommitInlineChangesIfNeeded(container);

			// Occurrence and DataContext are assigned only on change, which avoids rebinding a
			// container that keeps its occurrence.
			if (container.Occurrence != segment.Occurrence)
			{
				container.Occurrence = segment.Occurrence;
				container.DataContext = segment.Occurrence;
			}

			if (container.OccurrenceSegmentTimeSpan != segment.TimeSpan)
			{
				container.OccurrenceSegmentTimeSpan = segment.TimeSpan;
			}

			PrepareContainerForSegmentOverride(container, segment);

			container.IsSelected = SelectedOccurrences.Contains(segment.Occurrence);

			if (editOccurrenceHandler.IsInlineOccurrence(segment.Occurrence, out var name))
			{
				// Only the first inline segment prepared in a pass enters Edit mode; later inline
				// segments keep whatever DisplayMode they already had.
				if (!newInlineContainerFocused)
				{
					newInlineContainerFocused = true;

					container.DisplayMode = OccurrenceDisplayMode.Edit;
					container.InlineName = name;
				}
			}
			else
			{
				container.DisplayMode = OccurrenceDisplayMode.Default;
				container.IsInDragMode = editOccurrenceHandler.IsOccurrenceInDragMode(segment.Occurrence);
			}
		}

		protected abstract void PrepareContainerForSegmentOverride(OccurrenceContainer container,
			OccurrenceSegment segment);

		/// <summary>
		/// Resetting after generation lets the next pass again pick one inline container for edit
		/// mode.
		/// </summary>
		protected void GenerateContainersForOccurrences(IEnumerable<OccurrenceSegmentId> ids)
		{
			containerGenerator.GenerateContainersForItems(ids);
			newInlineContainerFocused = false;
		}

		internal override void RecycleContainer(UIElement container)
		{
			if (container is OccurrenceContainer occurrenceContainer)
			{
				occurrenceContainer.Recycle();
			}
		}

		/// <summary>
		/// Ends any inline edit and closes the tooltip before the container goes back for reuse.
		/// </summary>
		internal override void PrepareContainerForRecycle(UIElement container)
		{
			if (container is OccurrenceContainer occurrenceContainer)
			{
				CommitInlineChangesIfNeeded(occurrenceContainer);
			}
		}

		/// <summary>
		/// Forces a fresh measure and arrange so a container handed out for an item is not left at
		/// its previous size.
		/// </summary>
		internal override void PrepareContainerForItem(object item, UIElement container)
		{
			if (container is OccurrenceContainer occurrenceContainer)
			{
				occurrenceContainer.InvalidateMeasure();
				occurrenceContainer.InvalidateArrange();
			}
		}

		public bool TryFindOccurrenceContainerForSegment(OccurrenceSegment segment,
			out OccurrenceContainer occurrenceContainer)
		{
			return occurrenceSegmentMap.TryFindOccurrenceContainerForSegment(segment, out occurrenceContainer);
		}

		public abstract bool CanAddInlineOccurrence(Organizer.Common.Occurrence occurrence);

		protected void ClearOccurrenceContainerAssociations()
		{
			occurrenceSegmentMap.Clear();
		}

		/// <summary>
		/// The tooltip-closing event is always raised; the end-edit event is raised only for
		/// containers in Edit mode.
		/// </summary>
		private void CommitInlineChangesIfNeeded(OccurrenceContainer container)
		{
			container.RaiseOccurrenceToolTipClosingEvent();

			if (container.DisplayMode == OccurrenceDisplayMode.Edit)
			{
				container.RaiseEndInlineEditEvent();
			}
		}
	}
}
