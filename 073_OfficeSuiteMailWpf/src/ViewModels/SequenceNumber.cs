/*
 * Hands out consecutive integers, starting at 1, one per read of Next.
 */
namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class SequenceNumber
    {
        private int counter = 1;
        /// <summary>
        /// Post-increment returns the old value, so successive reads give 1, 2, 3.
        /// </summary>
        public int Next { get { return counter++; } }

        public SequenceNumber() { }
    }
}
