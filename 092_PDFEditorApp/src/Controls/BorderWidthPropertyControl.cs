/*
 * Border width picker that fills the templated combo box named "Combo" with ThicknessItem entries.
 * These are an optional localized reset-to-default entry, one entry per value in Thicknesses, and
 * a collapsed entry holding Value when no listed entry matches it. OnApplyTemplate builds the list
 * once. After that, OnValueChanged swaps the collapsed entry whenever Value moves to a number that
 * has no entry.
 */
using MiraLor;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PDFEditorApp.Controls
{
  public class BorderWidthPropertyControl : AnnotationPropertyControlBase
  {
    public static readonly DependencyProperty ThicknessesProperty
        = DependencyProperty.Register(nameof(Thicknesses), typeof(IEnumerable<double>), typeof(BorderWidthPropertyControl));

    public static readonly DependencyProperty ValueProperty
        = DependencyProperty.Register(nameof(Value), typeof(double), typeof(BorderWidthPropertyControl), new PropertyMetadata(OnValueChanged));

    public double Value
    {
      get => (double)GetValue(ValueProperty);
      set => SetValue(ValueProperty, value);
    }

    public IEnumerable<double> Thicknesses
    {
      get => (IEnumerable<double>)GetValue(ThicknessesProperty);
      set => SetValue(ThicknessesProperty, value);
    }

    /// <summary>
    /// When set before the template is applied, adds a first entry with this thickness, labelled
    /// with the localized reset text instead of the number.
    /// </summary>
    public double? DefaultValue { get; set; }

    private FooterComboBox combo;
    public override void OnApplyTemplate()
    {
      combo = (FooterComboBox)GetTemplateChild("Combo");

      var list = new List<ThicknessItem>();
      if (DefaultValue.HasValue)
      {
        list.Add(new ThicknessItem(DefaultValue.Value, Visibility.Visible, LocalizersRegistry.Localize("ResetToDefault")));
      }
      foreach (double thickness in Thicknesses)
      {
        list.Add(new ThicknessItem(thickness));
      }

      // Example: Thicknesses {1, 2, 3} and Value 1.5 give no match, so a collapsed 1.5 entry is
      // added and the combo still has an item for the current value.
      if (list.SingleOrDefault(t => t.Thickness == Value) == null)
      {
        list.Insert(combo.Items.Count, new ThicknessItem(Value, Visibility.Collapsed));
      }

      combo.ItemsSource = list;
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Changes that arrive before the template has been applied are ignored, since there is no
      // combo or list yet.
      if (!(d is BorderWidthPropertyControl propertyControl) || propertyControl.combo == null)
        return;

      var items = (List<ThicknessItem>)propertyControl.combo.ItemsSource;
      // Nothing happens when the new value already has an entry. Otherwise the previous collapsed
      // entry is replaced and the view is refreshed and reselected, because the plain List raises
      // no change notifications.
      if (items.SingleOrDefault(it => it.Thickness == (double)e.NewValue) == null)
      {
        var itemToRemove = items.SingleOrDefault(i => i.Visibility == Visibility.Collapsed);
        items.Remove(itemToRemove);
        var itemToAdd = new ThicknessItem((double)e.NewValue, Visibility.Collapsed);
        items.Add(itemToAdd);

        propertyControl.combo.ItemsSource = items;
        propertyControl.combo.Items.Refresh();
        propertyControl.combo.SelectedItem = itemToAdd;
      }
    }

    private class ThicknessItem
    {
      public double Thickness { get; }
      public Visibility Visibility { get; }
      public string DisplayValue { get; }

      public ThicknessItem(double thickness, Visibility visibility = Visibility.Visible, string displayValue = null)
      {
        Thickness = thickness;
        Visibility = visibility;
        DisplayValue = displayValue ?? thickness.ToString();
      }
    }
  }
}
