namespace WordApp
{
    /// <summary>
    /// The styles gallery's command parameter, wrapped when the style that is already selected is chosen again, so
    /// that the command applies it again although the selection did not change.
    /// </summary>
    public class ForceStyleChangedCommandParameterWrapper
    {
        public ForceStyleChangedCommandParameterWrapper(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}
