/*
 * Immutable holder for three cart URLs: personal, personal with trial, and redirect.
 */
namespace MiraLor.Controls.Dialogs.Payment
{
    public class InAppCartUrls
    {
        public string CartUrlPersonal { get; }
        public string CartUrlPersonalWithTrial { get;  }
        public string CartUrlRedirect { get;  }

        /// <summary>
        /// Stores the arguments as given; no null or format check is made, so callers get back
        /// exactly what was passed.
        /// </summary>
        public InAppCartUrls(string cartUrlPersonal, 
                             string cartUrlPersonalWithTrial, 
                             string cartUrlRedirect)
        {
            CartUrlPersonal = cartUrlPersonal;
            CartUrlPersonalWithTrial = cartUrlPersonalWithTrial;
            CartUrlRedirect = cartUrlRedirect;
        }
    }
}
