using System;
using System.Collections.Generic;
using McsProto;

namespace Firebase.Cloud.Messaging.Engine
{
    /// <summary>
    /// Messages of one app to one receiver under one token replace each other while they wait to be
    /// sent; a message without a token collapses with none.
    /// </summary>
    public class CollapseKey
    {
        public CollapseKey(DataMessageStanza message)
        {
            AppId = message.Category;
            Token = message.Token;
            DeviceUserId = message.DeviceUserId;
        }

        public string AppId { get; }

        public string Token { get; }

        public long DeviceUserId { get; }

        public bool IsValid() => !string.IsNullOrEmpty(Token);
    }

    public class CollapseKeyComparer : IComparer<CollapseKey>
    {
        public int Compare(CollapseKey x, CollapseKey y)
        {
            int result = string.CompareOrdinal(x.AppId, y.AppId);
            if (result == 0)
            {
                result = string.CompareOrdinal(x.Token, y.Token);
            }

            return result != 0 ? result : x.DeviceUserId.CompareTo(y.DeviceUserId);
        }
    }
}
