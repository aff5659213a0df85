namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>
    /// The recent files of the select dialog's list of places.
    /// </summary>
    public class RecentOpionViewModel(string text, string imageSource) : OptionViewModel(text, imageSource)
    {
        public override void Accept(OptionVisitorViewModel visitor) => visitor.Visit(this);
    }
}
