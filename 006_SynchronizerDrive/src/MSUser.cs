/*
 * Holds an account's identity and access token. Account and name are fixed at construction, while
 * the token can be replaced later, and all three must be non-null, including every new token.
 * Token reads and writes share a private lock, so threads using the same user see a whole current
 * value. DriveDiscovery reads the token on each request, so a replaced token applies to every
 * later page or batch.
 */
namespace Synchronizer.Drive
{
    using System;

    public class MSUser
    {
        private readonly object locker;
        private string token;

        public MSUser(string account, string token, string name)
        {
            this.Account = account ?? throw new ArgumentNullException(nameof(account));
            this.token = token ?? throw new ArgumentNullException(nameof(token));
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
            this.locker = new object();
        }

        public string Account { get; }

        public string Name { get; }

        public string Token
        {
            get
            {
                lock (this.locker)
                {
                    return this.token;
                }
            }

            set
            {
                lock (this.locker)
                {
                    this.token = value ?? throw new ArgumentNullException(nameof(value));
                }
            }
        }
    }
}
