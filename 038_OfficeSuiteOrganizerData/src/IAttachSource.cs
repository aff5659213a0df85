/*
 * Something that can be attached to a target data source; the attachment is returned as a
 * disposable.
 */
using System;

namespace OfficeSuite.Organizer.Data;

public interface IAttachSource
{
	IDisposable Attach(IDataSource target);
}
