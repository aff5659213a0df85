using System.Collections.Generic;
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    /// <summary>
    /// What a key activation gave: the plan's name, the storage in bytes and the account's features
    /// (name to value), handed to the step that shows the result.
    /// </summary>
    public class AssociationWithKeyArguments : ITransitionArguments
    {
        public AssociationWithKeyArguments(string pricingPlanName, long storageSize, Dictionary<string, string> features)
        {
            PricingPlanName = pricingPlanName;
            StorageSize = storageSize;
            Features = features;
        }

        public string PricingPlanName { get; }

        public long StorageSize { get; }

        public Dictionary<string, string> Features { get; }
    }
}
