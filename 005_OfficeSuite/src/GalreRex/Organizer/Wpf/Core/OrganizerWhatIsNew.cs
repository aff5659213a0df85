namespace GalreRex.Organizer.Wpf.Core
{
    using System.Threading;
    using System.Threading.Tasks;

    using MiraLor.NewFeatures;

    /// <summary>
    /// Provides methods to work with settings and WhatIsNew feature.
    /// </summary>
    /// <seealso cref="MiraLor.NewFeatures.WhatIsNewFeatures" />
    public class OrganizerWhatIsNew : WhatIsNewFeatures
    {
        /// <summary>
        /// Product key passed to the base lookup, so the URL returned is the one for the mail
        /// product rather than another app sharing the base class.
        /// </summary>
        private const string OrganizerProductName = "mail";

        /// <summary>
        /// Gets the What Is New feature URL.
        /// </summary>
        /// <param name="language">The browser language.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// The <see cref="WhatIsNewResult"/>.
        /// </returns>
        public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
        {
            return TryGetUrlCore(OrganizerProductName, language, cancellationToken);
        }

        /// <summary>
        /// Gets the version showed in WhatIsNew feature.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// The <see cref="System.Version"/>.
        /// </returns>
        protected override System.Version GetShowedVersion(object settings)
        {
            // Settings arrive as object and are read through dynamic, so a missing MailApp or
            // WhatIsNew member fails only at run time with a binder exception.
            return ((dynamic)settings).MailApp.WhatIsNew.ShowedVersion;
        }

        /// <summary>
        /// Sets the version showed in WhatIsNew feature.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="version">The version.</param>
        protected override void SetShowedVersion(object settings, System.Version version)
        {
            ((dynamic)settings).MailApp.WhatIsNew.ShowedVersion = version;
        }
    }
}
