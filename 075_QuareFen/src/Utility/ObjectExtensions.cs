namespace QuareFen.Utility
{
    public static class ObjectExtensions
    {
        public static bool IsNull<T>(this T value) where T : class => value == null;
    }
}
