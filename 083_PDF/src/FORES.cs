/*
 * Defines IJSAction types that store raw pointers to a native event queue or document, plus their
 * arguments, when constructed, for later use. CalculateNowAction.Run hands its queue to
 * Module1.cjv, and SetCalculationsEnabledAction.Run writes its flag straight into queue memory.
 * The actions only keep these pointers, so the pointed-to objects must stay alive until the
 * actions are done. CPdfJSEngineImpl is a 100-byte native layout, and JSEngineWrapper holds a
 * pointer to one.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using PDF;

internal struct CalculateNowAction : IJSAction
{
	unsafe CPdfJSEventQueue* m_pEventQueue;

	public unsafe CalculateNowAction(CPdfJSEventQueue* queue)
	{
		this.m_pEventQueue = queue;
	}

	public unsafe void Run()
	{
		// Passes the stored queue with a zero second argument, so the queue must still be valid
		// when Run is called.
		Module1.cjv(this.m_pEventQueue, 0U);
	}
}

internal struct SetCalculationsEnabledAction : IJSAction
{
	unsafe CPdfJSEventQueue* m_pEventQueue;
	bool m_bEnabled;

	public unsafe SetCalculationsEnabledAction(CPdfJSEventQueue* queue, [MarshalAs(UnmanagedType.U1)] bool enabled)
	{
		this.m_pEventQueue = queue;
		this.m_bEnabled = enabled;
	}

	public unsafe void Run()
	{
		// The next line writes the flag into the queue at byte offset 28, so CPdfJSEventQueue must
		// keep that field at that offset.
		var enableCalcs = this.m_bEnabled;
		var pEventQueue = this.m_pEventQueue;

		*(bool*)((byte*)pEventQueue + 28) = enableCalcs;
	}
}

internal struct IsFieldCheckBoxCheckedAction : IJSAction
{
	unsafe CPdfDocument* m_pDocument;
	unsafe bc* m_pName;
	/// <summary>
	/// The result is held as a pointer to storage the caller supplies.
	/// </summary>
	unsafe bool* m_pResult;
	int m_nWidget;

	public unsafe IsFieldCheckBoxCheckedAction(CPdfDocument* document, bc* fieldName, int widget, bool* result)
	{
		this.m_pDocument = document;
		this.m_pName = fieldName;
		this.m_nWidget = widget;
		this.m_pResult = result;
	}

}

internal class GetFieldValueAction : IJSAction
{
	unsafe CPdfDocument* m_pDocument;
	unsafe bc* m_pName;

	string[] mResult;

	public unsafe GetFieldValueAction(CPdfDocument* document, bc* fieldName)
	{
		this.m_pDocument = document;
		this.m_pName = fieldName;
	}

	/// <summary>
	/// Returns mResult as it is, so it is null until something assigns it.
	/// </summary>
	public string[] Result
	{
		get
		{
			return mResult;
		}
	}
}

internal struct GetFieldChildrenAction : IJSAction
{
	unsafe CPdfDocument* m_pDocument;
	unsafe bc* m_pName;
	unsafe string[]* m_pResult;

	public unsafe GetFieldChildrenAction(CPdfDocument* document, bc* fieldName, string[]* result)
	{
		this.m_pDocument = document;
		this.m_pName = fieldName;
		this.m_pResult = result;
	}

}

internal struct SetFieldValueAction : IJSAction
{
	unsafe CPdfJSEventQueue* m_pEventQueue;
	unsafe bc* m_pName;
	string[] mValue;

	public unsafe SetFieldValueAction(CPdfJSEventQueue* eventQueue, bc* fieldName, string[] value)
	{
		this.m_pEventQueue = eventQueue;
		this.m_pName = fieldName;
		this.mValue = value;
	}
}

internal struct SetFieldDisplayAction : IJSAction
{
	unsafe CPdfJSEventQueue* m_pEventQueue;
	unsafe bc* m_pName;
	bool m_bPrint;
	bool m_bNoView;

	/// <summary>
	/// Both flags are bool, so swapping noView and print at a call site would still compile.
	/// </summary>
	public unsafe SetFieldDisplayAction(CPdfJSEventQueue* eventQueue, bc* fieldName, [MarshalAs(UnmanagedType.U1)] bool noView, [MarshalAs(UnmanagedType.U1)] bool print)
	{
		this.m_pEventQueue = eventQueue;
		this.m_pName = fieldName;
		this.m_bPrint = print;
		this.m_bNoView = noView;
	}
}

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 100)]
internal struct CPdfJSEngineImpl
{
	public struct JSEngineWrapper
	{
		unsafe CPdfJSEngineImpl* m_pEngine;

		public unsafe JSEngineWrapper(CPdfJSEngineImpl* engine)
		{
			this.m_pEngine = engine;
		}

		public unsafe CPdfJSEngineImpl* Engine
		{
			get
			{
				return this.m_pEngine;
			}
		}
	}
}
