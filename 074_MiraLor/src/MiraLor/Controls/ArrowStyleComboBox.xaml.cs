/*
 * A combo box whose static constructor gives every instance a fixed default UI Automation id; the
 * instance constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.Controls;

/// <summary>
/// Interaction logic for ArrowStyleComboBox.xaml
/// </summary>
public partial class ArrowStyleComboBox
{
	static ArrowStyleComboBox()
	{
		// Overriding the metadata default, rather than setting the property per instance, applies
		// to all instances of this type, and an id set explicitly in XAML still wins.
		AutomationProperties.AutomationIdProperty
			.OverrideMetadata(typeof(ArrowStyleComboBox),
				new FrameworkPropertyMetadata("ArrowStyleCombo"));
	}

	public ArrowStyleComboBox()
	{
		InitializeComponent();
	}
}
