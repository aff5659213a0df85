/*
 * Reads and writes one stored blob through a buffer, a count and an offset, then closes it.
 */
using System;

namespace OfficeSuite.Organizer.Data;

public interface IBlob : IDisposable
{
	int GetCount();

	void Read(byte[] buffer, int count, int offset);

	void Write(byte[] buffer, int count, int offset);

	void Close();
}
