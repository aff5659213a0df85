/*
 * Exposes the deployment type through a replaceable delegate. By default it reads a
 * DeploymentContext created in the static constructor. RegisterDetectAction swaps in any other
 * non-null source, and every later read uses that source.
 */
using QuareFen.Platform;
using System;

namespace QuareFen.Windows
{
    public static class DeploymentTypeDetector
    {
        private static Func<DeploymentType> detectAction;

        static DeploymentTypeDetector()
        {
            var deploymentContext = new DeploymentContext();
            detectAction = () => deploymentContext.DeploymentType;
        }

        public static void RegisterDetectAction(Func<DeploymentType> detect) => detectAction = detect ?? throw new ArgumentNullException(nameof(detect));

        /// <summary>
        /// Determine platform App Distribution Channel
        /// </summary>
        public static DeploymentType DeploymentType => detectAction();
    }
}
