/*
 * Holds the publisher id strings the code recognizes: one for the Microsoft Store and one each for
 * production and test sideloading.
 */
namespace QuareFen.Windows;

public static class PublisherConstants
{
    public const string MicrosoftStore = "8m57vzdwnbybp";
    
    public const string SideLoadingProduction = "bvgb55c3tfatp";
    
    public const string SideLoadingTest = "87zyngj3ancnj";
}
