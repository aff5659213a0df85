/*
 * Abstracts a SQLite blob handle that the stream classes read and write.
 */
using System;

namespace OfficeSuite.Storage.Data
{
    public interface IBlob : IDisposable
    {
        int GetCount();
        void Read(byte[] buffer, int count, int offset);
        void Write(byte[] buffer, int count, int offset);
        void Close();
    }
}
