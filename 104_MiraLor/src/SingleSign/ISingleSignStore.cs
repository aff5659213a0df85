/*
 * Disposable store for the single-sign account, token and login kind, with a Changed event.
 */
using System;

using OfficeSuite.BrivoVia.Data;

namespace MiraLor.SingleSign
{
    public interface ISingleSignStore: IDisposable
    {
        event EventHandler Changed;

        SingleSignInfo Read();

        void Save(string accountId, string token, LoginKind loginType);

        /// <summary>
        /// Parameter order differs from Save: token comes before accountId.
        /// </summary>
        public void UpdateToken(string token, string accountId, LoginKind loginType);

        void Clear();
    }
}
