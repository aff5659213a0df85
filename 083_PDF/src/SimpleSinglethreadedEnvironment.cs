/*
 * Environment whose RunOnUIThread runs each action immediately on the calling thread.
 */
using PDF;
using System;

class SimpleSinglethreadedEnvironment : PDF.Environment
{
	public SimpleSinglethreadedEnvironment()
		: base(true, false)
	{
	}

	protected override void RunOnUIThread(PDF.IAction action)
	{
		action.Run();
	}
}
