/*
 * Immutable set of values handed to a dialog step as ITransitionArguments: the clickedBy source,
 * GA4 user-flow data, InApp string, title, token count and cart parameters. Every value is fixed
 * in the constructor and exposed through get-only properties.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.TransitionArguments;

public class ConsumableCartArguments : ITransitionArguments
{
    public ConsumableCartArguments(string clickedBy, GA4UserFlowData userFlowData, string inApp, string title, long numberOfTokens, CartParams cartParams)
    {
        ClickedBy = clickedBy;
        UserFlowData = userFlowData;
        InApp = inApp;
        Title = title;
        NumberOfTokens = numberOfTokens;
        CartParams = cartParams;
    }

    public string ClickedBy { get; }
    public GA4UserFlowData UserFlowData { get; }
    public string InApp { get; }
    public string Title { get; }
    public long NumberOfTokens { get; }
    public CartParams CartParams { get; }
}
