using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// The text of an occurrence's container: the start part (continuation date or start time,
    /// subject, location, organizer) and the end part, as the part and text content providers
    /// give them for the container's type.
    /// </summary>
    internal class OccurrenceContainerTextAndIcons : Border
    {
        public static readonly DependencyProperty OccurrenceProperty = DependencyProperty.Register(nameof(Occurrence), typeof(Occurrence), typeof(OccurrenceContainerTextAndIcons),
            new FrameworkPropertyMetadata(null, OnContentChanged));

        public static readonly DependencyProperty ContainerTypeProperty = DependencyProperty.Register(nameof(ContainerType), typeof(AppointmentsContainerType), typeof(OccurrenceContainerTextAndIcons),
            new FrameworkPropertyMetadata(AppointmentsContainerType.FullMonthsView, OnContentChanged));

        private readonly TextBlock textBlock = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, TextWrapping = TextWrapping.Wrap };

        public OccurrenceContainerTextAndIcons()
        {
            Child = textBlock;
            IsHitTestVisible = false;
        }

        public Occurrence Occurrence
        {
            get => (Occurrence)GetValue(OccurrenceProperty);
            set => SetValue(OccurrenceProperty, value);
        }

        public AppointmentsContainerType ContainerType
        {
            get => (AppointmentsContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (OccurrenceContainerTextAndIcons)d;
            var occurrence = control.Occurrence;
            if (occurrence == null)
            {
                control.textBlock.Text = string.Empty;
                return;
            }

            var parts = new OccurrencePartContentProvider().GetPartContent(control.ContainerType, occurrence, true, true, true, true);
            var texts = new OccurrenceTextContentProvider(occurrence, control.ContainerType);
            var end = texts.GetEndTextBlockText(parts.EndPartContents);
            control.textBlock.Text = texts.GetStartTextBlockText(parts.StartPartContents) + (end.Length > 0 ? " " + end : string.Empty);
        }
    }
}
