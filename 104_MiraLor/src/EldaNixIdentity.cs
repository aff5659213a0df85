namespace MiraLor
{
    /// <summary>
    /// Who the running program is to the analytics and to the upgrade and web links: its internal
    /// name (the analytics module name it is registered with).
    /// </summary>
    public class EldaNixIdentity
    {
        public EldaNixIdentity(string internalName)
        {
            InternalName = internalName;
        }

        public string InternalName { get; }
    }
}
