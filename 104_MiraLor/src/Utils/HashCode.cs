namespace MiraLor.Utils
{
    /// <summary>
    /// Hash codes of the file keys, combined from their parts.
    /// </summary>
    public static class HashCode
    {
        public static int Combine<T1, T2>(T1 value1, T2 value2)
        {
            return System.HashCode.Combine(value1, value2);
        }
    }
}
