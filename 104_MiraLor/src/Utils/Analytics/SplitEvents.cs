/*
 * Event names for the split flow: begin, launch, launch after choosing a folder, and finish.
 */
namespace MiraLor.Utils.Analytics
{
    public static class SplitEvents
    {
        public const string split_begin = "split_begin";
        public const string split_launch = "split_launch";
        public const string split_launch_choose_folder = "split_launch_choose_folder";
        public const string split_finish = "split_finish";
    }
}
