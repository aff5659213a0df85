namespace PowerPoint
{
    /// <summary>
    /// The text of a slide or of its notes as its view model offers it for editing (IViewModelSlide, IViewModelNotes);
    /// the text editing itself is 104's ITextEditor beside it. No part calls a member of its own.
    /// </summary>
    public interface IViewModelText
    {
    }
}
