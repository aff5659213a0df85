// Stand-in for MahApps.Metro (not served here): the boxed booleans that dependency-property
// metadata shares, so that no new box is made for each default.
namespace MahApps.Metro.ValueBoxes
{
    public static class BooleanBoxes
    {
        public static readonly object TrueBox = true;

        public static readonly object FalseBox = false;
    }
}
