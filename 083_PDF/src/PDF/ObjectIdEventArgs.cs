/*
 * Event data carrying one ObjectId, set at construction and read through Id.
 */
using System;

namespace PDF
{
    public class ObjectIdEventArgs : EventArgs
    {
        private ObjectId mId;

        public ObjectIdEventArgs(ObjectId id)
        {
            mId = id;
        }

        public ObjectId Id
        {
            get { return mId; }
        }
    }
}
