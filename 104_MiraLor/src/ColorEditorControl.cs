/*
 * Makes a Telerik color editor expose each TextBox inside it as an extra automation child when
 * automation test mode is enabled; the control installs this custom peer by overriding peer
 * creation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace MiraLor
{
  public class ColorEditorControlAutomationPeer : RadColorEditorAutomationPeer
  {
		public ColorEditorControlAutomationPeer(RadColorEditor owner) : base(owner)
    {
    }

    protected override List<AutomationPeer> GetChildrenCore()
    {
      List<AutomationPeer> list = base.GetChildrenCore();

      if (AppConfiguration.AutomationTestModeEnabled)
      {
        var textBoxes = Owner.ChildrenOfType<TextBox>();
        if (textBoxes != null)
        {
          // Text box peers are appended after the base children, so the existing child order is
          // kept.
          list.AddRange(textBoxes.Select((textBox) => new TextBoxAutomationPeer(textBox)));
        }
      }

      return list;
    }

	}

  public class ColorEditorControl : RadColorEditor
  {
	  protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new ColorEditorControlAutomationPeer(this);
    }

  }
}
