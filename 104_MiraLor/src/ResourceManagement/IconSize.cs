namespace MiraLor.ResourceManagement
{
    /// <summary>
    /// RibbonGroup headers size
    /// </summary>
    public enum IconSize
    {
        /// <summary>
        /// Declared order gives Small &lt; Medium &lt; Large as underlying values.
        /// </summary>
        Small,
        Medium,
        Large,
    }
}
