/*
 * Behavior action that inserts an interaction request's context into the attached editor as HTML,
 * but only when that context is a non-empty string.
 */
using Microsoft.Xaml.Behaviors;

namespace OfficeSuite.Mail.Cef.Actions
{
    public class InsertHtmlAction : TriggerAction<HtmlEditor>
    {
        protected override void Invoke(object args)
        {
            var text = (args as QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object>)?.Context as string;

            if (!string.IsNullOrEmpty(text))
            {
                AssociatedObject.InsertHtml(text);
            }
        }
    }
}
