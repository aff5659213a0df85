namespace MiraLor.Utils
{
    /// <summary>
    /// Counts the whole days since the first start-up recorded in the product's registry; with no
    /// record yet the first start is now, so the count is 0.
    /// </summary>
    public class FirstStartUpDateProvider : IFirstStartUpDateProvider
    {
        public string GetDaysSinceFirstStartUp()
        {
            return new QuarefenRegistries().GetDaysSinceFirstStartupOrZero().ToString();
        }
    }
}
