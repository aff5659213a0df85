/*
 * Base for plan cards: a name and its feature cells, both set once at construction and bindable
 * through Prism's BindableBase.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.OneStep
{
    public abstract class PlanViewModelBase : BindableBase
    {
        public PlanViewModelBase(string planName, IEnumerable<FeatureSupport> features)
        {
            PlanName = planName;
            Features = features;
        }

        public string PlanName { get; }

        public IEnumerable<FeatureSupport> Features { get; }
    }
}
