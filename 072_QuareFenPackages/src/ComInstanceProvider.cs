namespace QuareFen.Packages
{
    /// <summary>
    /// Temporary class in this state. It will be evolved.
    /// </summary>
    internal partial class ComInstanceProvider : IComInstanceProvider
    {
    }
}
