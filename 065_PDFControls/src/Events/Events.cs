namespace PDF.Controls.Events
{
  /// <summary>
  /// Declares a delegate to handle PDFControls.DocumentView events. 
  /// </summary>
  /// <param name="sender">The instance raising the event.</param>
  /// <param name="args">The arguments bearing information about the event.</param>
  public delegate void PageEventHandler(object sender, PageEventArgs args);
}
