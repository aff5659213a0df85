namespace QuareFen.Account.Product
{
    /// <summary>
    /// What the product offers for a one-time edition: its display name, where to download it,
    /// and where the current plans are shown.
    /// </summary>
    public interface IOneOffPlans
    {
        string GetPlanName(string oneOffEdition);

        string GetDownloadUrl(string oneOffEdition);

        string GetPlansUrl(string oneOffEdition);
    }
}
