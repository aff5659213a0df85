using System.Collections.ObjectModel;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    /// <summary>
    /// The part definitions of one layout of the main layout panel, as its XAML lists them; each
    /// one added becomes a logical child of the panel, so that its bindings and resources resolve
    /// through it.
    /// </summary>
    public class LayoutPartDefinitionCollection : Collection<LayoutPartDefinition>
    {
        private readonly MainLayoutPanel owner;

        public LayoutPartDefinitionCollection(MainLayoutPanel owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, LayoutPartDefinition item)
        {
            base.InsertItem(index, item);
            owner.AddLogicalChildInternal(item);
        }

        protected override void SetItem(int index, LayoutPartDefinition item)
        {
            base.SetItem(index, item);
            owner.AddLogicalChildInternal(item);
        }
    }
}
