/*
 * Common immutable data for settings list entries: display name, image, automation id, and whether
 * the entry can be selected or interacted with. All values are fixed by the constructor, and the
 * template selector uses this type to give entries the button template.
 */
using MiraLor.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels
{
    public abstract class SettingsViewModelBase : ViewModelBase
    {
        public SettingsViewModelBase(string name, string image, bool isSelectable, bool isInteractable, string automationId)
        {
            AutomationId = automationId;
            Name = name;
            Image = image;
            IsSelectable = isSelectable;
            IsInteractable = isInteractable;
        }

        public string Name { get; }

        public string Image { get;  }

        /// <summary>
        /// The private setters are only used by the constructor here, so these values never change
        /// after construction.
        /// </summary>
        public bool IsSelectable { get; private set; }

        public bool IsInteractable { get; private set; }

        public string AutomationId { get; }

    }
}
