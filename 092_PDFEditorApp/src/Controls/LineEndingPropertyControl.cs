/*
 * Property control for choosing a line ending: Items lists every LineEnding value, and
 * SelectedItem holds the choice as a dependency property. IsRightEnd and IconToolTip are plain CLR
 * properties, so bindings are not notified when they change.
 */
using PDF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PDFEditorApp.Controls
{
    public class LineEndingPropertyControl : AnnotationPropertyControlBase
    {
        public LineEnding SelectedItem
        {
            get => (LineEnding)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsRightEnd { get; set; }

        public string IconToolTip { get; set; }

        /// <summary>
        /// A new sequence is built on each read, in the order that Enum.GetValues returns.
        /// </summary>
        public IEnumerable<LineEnding> Items => Enum.GetValues(typeof(LineEnding)).Cast<LineEnding>();

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(LineEnding), typeof(LineEndingPropertyControl));
    }
}
