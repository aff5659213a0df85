namespace MiraLor.Banderols.UI.ProofingOptionsBanderol
{
    /// <summary>
    /// Fires right before the banderol is closed.
    /// </summary>
    public delegate void ClosedHandler();
}
