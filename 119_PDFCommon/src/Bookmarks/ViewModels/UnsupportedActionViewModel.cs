/*
 * Represents a bookmark action that can't be edited here: it picks a localized title from the
 * action's runtime type and always refuses edits.
 */
using OfficeSuite.Localization;
using System;

using Action = PDF.Action;
using ActionJS = PDF.ActionJS;
using ActionNamed = PDF.ActionNamed;
using ActionGoToRemote = PDF.ActionGoToRemote;
using ActionResetForm = PDF.ActionResetForm;
using ActionLaunch = PDF.ActionLaunch;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class UnsupportedActionViewModel : ActionViewModel<Action>
    {        
       private string title;

        /// <summary>
        /// The types are tested in order and the first match wins; any type not listed gets the
        /// Unknown title.
        /// </summary>
        public UnsupportedActionViewModel(Action action) : base(action)
        {
            if (action is ActionJS)
            {
                this.title = GetLocalizedActionTitle("JavaScript");
            }
            else if (action is ActionNamed)
            {
                this.title = GetLocalizedActionTitle("Named");
            }   
            else if (action is ActionGoToRemote)
            {
                this.title = GetLocalizedActionTitle("GotoRemote");
            } 
            else if (action is ActionResetForm) 
            {
                this.title = GetLocalizedActionTitle("ResetForm");
            }
            else if (action is ActionLaunch) 
            {
                this.title = GetLocalizedActionTitle("Launch");
            }
            else
            {
                this.title = GetLocalizedActionTitle("Unknown");
            }
                   
        }

        /// <summary>
        /// Builds the resource key by prefixing the type name, so "Named" becomes
        /// ActionTitle_Named.
        /// </summary>
        private string GetLocalizedActionTitle(string actionType)
        {
            return LocalizersRegistry.Localize("ActionTitle_" + actionType);
        }

        public string Title
        {
            get { return this.title; }
        }

        /// <summary>
        /// Returning false makes EditAction in ActionsControlViewModel leave the sequence
        /// untouched.
        /// </summary>
        public override bool TryEdit()
        {
            return false;
        }
    }
}
