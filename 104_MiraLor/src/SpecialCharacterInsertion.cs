/*
 * Two immutable carriers for inserting a special character. The request holds the text and its
 * insertion kind, and the event args wrap it for InsertSpecialCharacterRequested.
 * InsertSymbolViewModel raises that event and InsertSymbolManager relays it.
 */
using System;

namespace MiraLor
{
    public class InsertSpecialCharacterRequest
    {
        public InsertSpecialCharacterRequest(string text, SpecialCharacterInsertionKind insertionKind)
        {
            Text = text;
            InsertionKind = insertionKind;
        }

        public string Text { get; }

        public SpecialCharacterInsertionKind InsertionKind { get; }
    }

    public class InsertSpecialCharacterEventArgs : EventArgs
    {
        public InsertSpecialCharacterEventArgs(InsertSpecialCharacterRequest request)
        {
            Request = request;
        }

        public InsertSpecialCharacterRequest Request { get; }
    }
}
