/*
 * Contract for running a callback and returning an awaitable task.
 */
using System;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GarnoVia
{
	public interface ITagManagerDispatcher
	{
		Task InvokeAsync(System.Action callback);
	}
}
