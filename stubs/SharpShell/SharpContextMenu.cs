// Stand-in for SharpShell (the Explorer shell-extension library, which no registry serves here). Explorer is the
// host of a context-menu extension and is not rebuilt: it registers the class for the association it names, hands
// it the paths the user selected, asks whether to show the menu, and shows the menu that the class builds.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SharpShell.Attributes
{
    /// <summary>
    /// The kinds of shell items an extension is registered for.
    /// </summary>
    public enum AssociationType
    {
        AllFilesAndFolders
    }

    /// <summary>
    /// Names the shell items that Explorer shows the extension for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
            AssociationType = associationType;
        }

        public AssociationType AssociationType { get; }
    }
}

namespace SharpShell.SharpContextMenu
{
    /// <summary>
    /// Base of an Explorer context-menu extension: the host sets the selected paths, then calls CanShowMenu and, when
    /// that is true, CreateMenu.
    /// </summary>
    public abstract class SharpContextMenu
    {
        /// <summary>
        /// The full paths of the items selected in Explorer, set by the host before it asks for the menu.
        /// </summary>
        public IEnumerable<string> SelectedItemPaths { get; set; } = new string[0];

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();
    }
}
