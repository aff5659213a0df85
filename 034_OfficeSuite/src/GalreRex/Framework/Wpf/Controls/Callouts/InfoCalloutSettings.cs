/*
 * Plain data holder for the values used to set up an info callout, on top of the base
 * CalloutSettings; it has no behaviour of its own.
 */
namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    public class InfoCalloutSettings : CalloutSettings
    {
        public string Id { get; set; }
        
        public string Title { get; set; }
        
        public string Text { get; set; }
        
        public InfoCalloutPriority Priority { get; set; }
        
        public bool TrackPlacementTargetVisibility { get; set; }

        public string HelpUrl { get; set; }
    }
}
