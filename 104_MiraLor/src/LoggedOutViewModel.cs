/*
 * Subclasses AccountViewModel with only an empty constructor and adds no members.
 */
namespace MiraLor
{
    public class LoggedOutViewModel : AccountViewModel
    {
        public LoggedOutViewModel()
        {
        }
    }
}
