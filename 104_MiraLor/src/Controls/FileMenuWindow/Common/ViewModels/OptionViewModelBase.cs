using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>
    /// An entry of the file menu's list of places (recent folders, the drives, browse, separators).
    /// The list's owner is a visitor: choosing an entry calls Accept, which calls the owner's Visit
    /// overload for the entry's type.
    /// </summary>
    public abstract class OptionViewModelBase : BindableBase
    {
        /// <summary>
        /// False for entries the keyboard and the mouse skip, such as separators.
        /// </summary>
        public virtual bool IsSelectable => true;

        public virtual string AutomationId => GetType().Name;

        public abstract void Accept(OptionVisitorViewModel visitor);
    }

    /// <summary>
    /// An entry shown with a text and an image (the image's resource name).
    /// </summary>
    public abstract class OptionViewModel : OptionViewModelBase
    {
        protected OptionViewModel(string text, string imageSource)
        {
            Text = text;
            ImageSource = imageSource;
        }

        public string Text { get; }

        public string ImageSource { get; }
    }

    /// <summary>
    /// Marks entries that open a system file dialog at once when they are clicked.
    /// </summary>
    public interface IOpenDialogBox
    {
    }

    /// <summary>
    /// A line between groups of entries; it cannot be chosen.
    /// </summary>
    public class SeparatorOptionViewModel : OptionViewModelBase
    {
        public override bool IsSelectable => false;

        public override void Accept(OptionVisitorViewModel visitor)
        {
        }
    }
}
