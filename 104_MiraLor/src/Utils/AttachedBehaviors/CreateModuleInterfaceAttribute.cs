namespace MiraLor.Utils.AttachedBehaviors
{
    /// <summary>
    /// Marks a static class of attached properties that a module reaches through an interface of
    /// its own. It is a marker only: it holds no data and changes nothing at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateModuleInterfaceAttribute : Attribute
    {
    }
}
