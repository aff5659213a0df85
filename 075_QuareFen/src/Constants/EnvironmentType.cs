namespace QuareFen.Constants
{
    /// <summary>
    /// The back-end environment that a test configuration points the program at.
    /// </summary>
    public enum EnvironmentType
    {
        Production,
        Test,
        Experimental
    }
}
