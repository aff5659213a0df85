namespace QuareFen.Constants.Environment
{
    public enum BuildType
    {
        Public,
        PublicTests,
        Trial,
        Dev,
        Alpha
    }
}
