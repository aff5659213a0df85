/*
 * Base for file menu entries that run an action or draw a divider instead of opening a page;
 * IsSelectable always reports false.
 */
using System.Linq;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class NonSelectableFileMenuItem:FileMenuItem
    {
        public NonSelectableFileMenuItem(string id, string automationId, string titleResourceKey):
            base(id, automationId, titleResourceKey)
        {
        }
        
        // Override the property implementation from the base class
        public override bool IsSelectable { get; } = false;
    }
}
