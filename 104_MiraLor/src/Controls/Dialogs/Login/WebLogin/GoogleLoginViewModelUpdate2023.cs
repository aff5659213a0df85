/*
 * Extends GoogleLoginViewModel so that a login also reports a mandatory-login analytics event. The
 * constructor passes every argument except label to the base class, including googleClientId, and
 * keeps the back step, analytics and label. TrackLogin adds at most one event, chosen by the back
 * step, and then runs the base tracking.
 */
using System;
using MiraLor.AppMode.Purchases;
using MiraLor.BrivoVia;
using MiraLor.SingleSign;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Controls.Dialogs.Login.WebLogin
{
    public class GoogleLoginViewModelUpdate2023 : GoogleLoginViewModel
    {
        private readonly string defaultNavigateBackStep;
        private readonly IAnalytics analytics;
        private readonly string label;

        public GoogleLoginViewModelUpdate2023(IStepTransition stepTransition, string defaultNavigateBackStep, IGoogleClientId googleClientId, IBrivoViaService brivoVia, ILoginDataHandler loginDataHandler, ILogger logger, IPurchaseVerifier purchaseVerifier, IAnalytics analytics, IGA4Analytics ga4Analytics, string clickedBy, Func<ISingleSignStore> singleSignStoreFactory, string label) : base(stepTransition, defaultNavigateBackStep, googleClientId, brivoVia, loginDataHandler, logger, purchaseVerifier, analytics, ga4Analytics, clickedBy, singleSignStoreFactory)
        {
            this.defaultNavigateBackStep = defaultNavigateBackStep;
            this.analytics = analytics;
            this.label = label;
        }

        protected override void TrackLogin(string clickedBy, string loginType)
        {
            // defaultNavigateBackStep must not be null, since Equals is called on it.
            // "SelectLogin" picks the sign-in event and "CreateAccount" picks the create event.
            // Other values send nothing extra. For example, label "X" with loginType "Y" becomes
            // "X.Y".
            if (defaultNavigateBackStep.Equals("SelectLogin"))
            {
                analytics.TrackMandatoryLoginSignInSignIn(label + "." + loginType);
            }
            if (defaultNavigateBackStep.Equals("CreateAccount"))
            {
                analytics.TrackMandatoryLoginCreateAccountCreate(label + "." + loginType);
            }
            base.TrackLogin(clickedBy, loginType);
        }
    }
}
