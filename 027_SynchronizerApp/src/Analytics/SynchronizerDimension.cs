/*
 * Three analytics dimensions with explicit values 1 to 3, so none is 0.
 */
namespace SynchronizerApp.Analytics;

public enum SynchronizerDimension
{
    REFERRER = 1,

    AB_TEST_GROUP = 2,

    PLATFORM = 3
}
