/*
 * Wraps a random GUID string as an opaque session value that only NewUserSession creates and
 * ToString reads back.
 */
using System;

namespace MiraLor.Cloud
{
    public class FileSession
    {
        private string session;

        private FileSession() { }

        public static FileSession NewUserSession()
        {
            return new FileSession { session = Guid.NewGuid().ToString() };
        }

        public override string ToString()
        {
            return session;
        }
    }
}
