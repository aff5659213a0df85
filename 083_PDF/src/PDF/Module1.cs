/*
 * Connects managed code to native objects and drives the module's load and unload. Most Module1
 * members treat the first 8 bytes of a native block as a slot: some hold a raw native pointer that
 * is read, set or zeroed, and others hold a GCHandle that keeps a managed object (string,
 * StringBuilder, XmlWriter, IXpsResources) alive while native memory refers to it. Other members
 * index native arrays by fixed element sizes. LoadNativeModule takes a reference on the shared
 * counter fku and reports failures through a GCHandle-backed message slot; OnDomainUnload and
 * ReleaseDomainReference drop that reference and run exit callbacks. The PDF namespace adds Error,
 * for status codes, and Point, Matrix and Rect for page geometry.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using ModuleLoader;

internal partial class Module1
{
    /// <summary>
    /// Returns ErrorCode.NotSupported for every input; host, data and len are not read.
    /// </summary>
    internal static unsafe int ReadPageLayout(CPdfReadOnlyPageLayoutHost* host, sbyte* data, ulong len)
    {
        return (int)PDF.ErrorCode.NotSupported;
    }

    /// <summary>
    /// The body is empty, so nothing is released.
    /// </summary>
    internal static unsafe void ReleasePageLayout(CPdfReadOnlyPageLayoutHost* host)
    {
    }

    /// <summary>
    /// Returns null for every host.
    /// </summary>
    internal static unsafe CPdfPageModificationsDispatcher* GetPageModifications(CPdfReadOnlyPageLayoutHost* host)
    {
        return null;
    }

    /// <summary>
    /// Reinterprets the mc block as nl and forwards it to hzk; ReleaseMdHandle does the same for
    /// md.
    /// </summary>
    internal static unsafe void ReleaseMcHandle(mc* handle)
    {
        hzk((nl*)handle);
    }

    /// <summary>
    /// Reinterprets the me block as nk and forwards it to hzj; ReleaseMfHandle does the same for
    /// mf.
    /// </summary>
    internal static unsafe void ReleaseMeHandle(me* handle)
    {
        hzj((nk*)handle);
    }

    internal static unsafe void ReleaseMdHandle(md* handle)
    {
        hzk((nl*)handle);
    }

    internal static unsafe void ReleaseMfHandle(mf* handle)
    {
        hzj((nk*)handle);
    }

    /// <summary>
    /// Reads the first 8 bytes of the block as a CPdfLoadPageLayoutTask pointer.
    /// </summary>
    internal static unsafe CPdfLoadPageLayoutTask* GetLoadTask(NativeCppBlock058* handle)
    {
        return *(CPdfLoadPageLayoutTask**)handle;
    }

    /// <summary>
    /// Zeroes the block's pointer slot and returns the same block; the object it pointed to is not
    /// released here.
    /// </summary>
    internal static unsafe NativeCppBlock058* ClearLoadTask(NativeCppBlock058* handle)
    {
        *(ulong*)handle = 0uL;
        return handle;
    }

    /// <summary>
    /// Reads the first 8 bytes of the block as a fragment pointer.
    /// </summary>
    internal static unsafe CPdfLogicalStructureFragment* GetFragmentPointer(NativeCppBlock060* handle)
    {
        return *(CPdfLogicalStructureFragment**)handle;
    }

    /// <summary>
    /// Zeroes the pointer slot only, so the fragment is no longer reachable through this block.
    /// </summary>
    internal static unsafe NativeCppBlock060* ClearFragmentPointer(NativeCppBlock060* handle)
    {
        *(ulong*)handle = 0uL;
        return handle;
    }

    /// <summary>
    /// Forwards to hzj unchanged; the me and mf release methods reach this same call after a cast.
    /// </summary>
    internal static unsafe void ReleaseNkHandle(nk* handle)
    {
        hzj(handle);
    }

    /// <summary>
    /// Forwards to hzk unchanged, as ReleaseMcHandle and ReleaseMdHandle do after a cast.
    /// </summary>
    internal static unsafe void ReleaseNlHandle(nl* handle)
    {
        hzk(handle);
    }

    /// <summary>
    /// Reads the block's first 8 bytes as the layout root pointer.
    /// </summary>
    internal static unsafe CPdfPageLayoutRoot* GetPageLayoutRoot(NativeCppBlock075* handle)
    {
        return *(CPdfPageLayoutRoot**)handle;
    }

    internal static unsafe ObjectHandleAlt* GetLdPointer(NativeCppBlock023* handle)
    {
        return *(ObjectHandleAlt**)handle;
    }

    internal static unsafe CPdfContentStreamElement* GetContentElement(NativeCppBlock020* handle)
    {
        return *(CPdfContentStreamElement**)handle;
    }

    /// <summary>
    /// Zeroes the block's pointer slot and returns the block for chaining.
    /// </summary>
    internal static unsafe NativeCppBlock020* ClearContentElement(NativeCppBlock020* handle)
    {
        *(ulong*)handle = 0uL;
        return handle;
    }

    /// <summary>
    /// Forwards both native strings to CompareCaseSensitive and returns its result unchanged.
    /// </summary>
    internal static unsafe int CompareNativeStrings(di* value, di* text)
    {
        return CompareCaseSensitive(value, text);
    }

    /// <summary>
    /// Packs four bytes with b0 as the most significant: (0x12, 0x34, 0x56, 0x78) shifts through
    /// 0x12, 0x1234 and 0x123456 to give 0x12345678.
    /// </summary>
    internal static uint PackBytesBigEndian1(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Returns -997 for every call; neither plugin nor str is read.
    /// </summary>
    internal static unsafe int HandleXfaPluginEvent(CEventHandlerXfaPlugin* plugin, TextHandle* str)
    {
        return -997;
    }

    /// <summary>
    /// Treats the adg block as adj and releases it through iba, the same call ReleaseAdhHandle and
    /// ReleaseAdjHandle make.
    /// </summary>
    internal static unsafe void ReleaseAdgHandle(adg* handle)
    {
        iba((adj*)handle);
    }

    internal static unsafe void ReleaseAdhHandle(adh* handle)
    {
        iba((adj*)handle);
    }

    internal static unsafe CEventHandlerXfaPlugin* GetXfaPlugin(NativeCppBlock001* handle)
    {
        return *(CEventHandlerXfaPlugin**)handle;
    }

    /// <summary>
    /// Identical to GetXfaPlugin: both read the block's first 8 bytes.
    /// </summary>
    internal static unsafe CEventHandlerXfaPlugin* GetXfaPluginCopy(NativeCppBlock001* handle)
    {
        return *(CEventHandlerXfaPlugin**)handle;
    }

    /// <summary>
    /// Stores the plugin pointer in the block's first 8 bytes, overwriting any earlier pointer
    /// without releasing it, and returns the block.
    /// </summary>
    internal static unsafe NativeCppBlock001* SetXfaPlugin(NativeCppBlock001* handle, CEventHandlerXfaPlugin* obj)
    {
        *(long*)handle = (long)obj;
        return handle;
    }

    /// <summary>
    /// Reads the block's first 8 bytes as an xfa.Xfa pointer.
    /// </summary>
    internal static unsafe xfa.Xfa* GetXfaDocument(NativeCppBlock129* handle)
    {
        return *(xfa.Xfa**)handle;
    }

    internal static unsafe void ReleaseAdjHandle(adj* handle)
    {
        iba(handle);
    }

    internal static unsafe CPdfEventHandlerJSPlugin* GetJsPlugin(NativeCppBlock037* handle)
    {
        return *(CPdfEventHandlerJSPlugin**)handle;
    }

    /// <summary>
    /// Identical to GetJsPlugin.
    /// </summary>
    internal static unsafe CPdfEventHandlerJSPlugin* GetJsPluginCopy(NativeCppBlock037* handle)
    {
        return *(CPdfEventHandlerJSPlugin**)handle;
    }

    internal static unsafe CPdfJSValue* GetJsValue(NativeCppBlock050* handle)
    {
        return *(CPdfJSValue**)handle;
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian2(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian3(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian4(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Treats the start of the graphics object as the adp block, so it returns the same address and
    /// allocates nothing.
    /// </summary>
    internal static unsafe adp* GetPathBuffer(CXpsGraphics* graphics)
    {
        return (adp*)graphics;
    }

    /// <summary>
    /// Rebuilds the GCHandle stored in the block's first 8 bytes and casts its target; the slot
    /// must have been filled by SetXpsResourcesHandle and not yet freed.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PDF.IXpsResources GetXpsResourcesTarget(adm* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (PDF.IXpsResources)gcHandle.Target;
    }

    /// <summary>
    /// Frees the GCHandle so the resources object is no longer held by native memory, then zeroes
    /// the slot so no later read finds the freed handle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeXpsResourcesHandle(adm* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gcHandle.Free();
        *(ulong*)handle = 0uL;
    }

    /// <summary>
    /// Allocates a new GCHandle for t and writes it into the slot; an existing handle there is
    /// overwritten, not freed, so callers pair each Set with FreeXpsResourcesHandle.
    /// </summary>
    internal static unsafe adm* SetXpsResourcesHandle(adm* handle, PDF.IXpsResources t)
    {
        global::System.IntPtr intPtr = (nint)global::System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(ulong*)handle = (ulong)intPtr.ToPointer();
        return handle;
    }

    /// <summary>
    /// Same pattern as GetXpsResourcesTarget, for an XmlWriter held in an adn block.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Xml.XmlWriter GetXmlWriterTarget(adn* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (global::System.Xml.XmlWriter)gcHandle.Target;
    }

    /// <summary>
    /// Frees the writer's GCHandle and zeroes the slot; the writer itself is not disposed here.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeXmlWriterHandle(adn* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gcHandle.Free();
        *(ulong*)handle = 0uL;
    }

    /// <summary>
    /// Allocates a GCHandle for the writer and stores it; pair with FreeXmlWriterHandle.
    /// </summary>
    internal static unsafe adn* SetXmlWriterHandle(adn* handle, global::System.Xml.XmlWriter t)
    {
        global::System.IntPtr intPtr = (nint)global::System.Runtime.InteropServices.GCHandle.Alloc(t);
        *(ulong*)handle = (ulong)intPtr.ToPointer();
        return handle;
    }

    /// <summary>
    /// The block's first 8 bytes are the base address of an array whose elements are 496 bytes
    /// apart: position 2 gives base + 992. No bounds check is made.
    /// </summary>
    internal static unsafe CXpsGraphics.TGraphicsState* GetGraphicsStateAt(ado* handle, ulong position)
    {
        return (CXpsGraphics.TGraphicsState*)(position * 496 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same computation as GetGraphicsStateAt.
    /// </summary>
    internal static unsafe CXpsGraphics.TGraphicsState* GetGraphicsStateAtCopy(ado* handle, ulong position)
    {
        return (CXpsGraphics.TGraphicsState*)(position * 496 + (*(ulong*)handle));
    }

    /// <summary>
    /// Path elements are 56 bytes apart: position 3 gives base + 168. No bounds check is made.
    /// </summary>
    internal static unsafe CXpsGraphics.TPathElement* GetPathElementAt(adp* handle, ulong position)
    {
        return (CXpsGraphics.TPathElement*)(position * 56 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same computation as GetGraphicsStateAt.
    /// </summary>
    internal static unsafe CXpsGraphics.TGraphicsState* GetGraphicsStateAtAlt(ado* handle, ulong position)
    {
        return (CXpsGraphics.TGraphicsState*)(position * 496 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same computation as GetGraphicsStateAt.
    /// </summary>
    internal static unsafe CXpsGraphics.TGraphicsState* GetGraphicsStateAtAltCopy(ado* handle, ulong position)
    {
        return (CXpsGraphics.TGraphicsState*)(position * 496 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same computation as GetPathElementAt.
    /// </summary>
    internal static unsafe CXpsGraphics.TPathElement* GetPathElementAtAlt(adp* handle, ulong position)
    {
        return (CXpsGraphics.TPathElement*)(position * 56 + (*(ulong*)handle));
    }

    /// <summary>
    /// Returns 0 whatever nStructParents is.
    /// </summary>
    internal static unsafe int GetStructParentsResult(CPdfOperatorExecutorBase* executor, int nStructParents)
    {
        return 0;
    }

    /// <summary>
    /// Returns 0 for every executor.
    /// </summary>
    internal static unsafe int GetExecutorResult(CPdfOperatorExecutorBase* executor)
    {
        return 0;
    }

    /// <summary>
    /// Passes the parser and -999 to izi; the executor argument is not used.
    /// </summary>
    internal static unsafe void ExecuteParserWithError(CPdfOperatorExecutorBase* executor, CPdfParser* parser)
    {
        izi(parser, -999);
    }

    /// <summary>
    /// Same as ExecuteParserWithError.
    /// </summary>
    internal static unsafe void ExecuteParserWithErrorCopy(CPdfOperatorExecutorBase* executor, CPdfParser* parser)
    {
        izi(parser, -999);
    }

    /// <summary>
    /// Does nothing with either argument.
    /// </summary>
    internal static unsafe void ExecuteParserNoOp(CPdfOperatorExecutorBase* executor, CPdfParser* parser)
    {
    }

    /// <summary>
    /// Leaves both flags as the caller set them.
    /// </summary>
    internal static unsafe void SetDecodeFlags(CPdfOperatorExecutorBase* executor, bool* decode, bool* cacheEncodedData)
    {
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian5(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Reuses the GetPathBuffer cast and calls idn on that block with 0.
    /// </summary>
    internal static unsafe void ResetPathBuffer(CXpsGraphics* graphics)
    {
        idn((adp*)graphics, 0uL);
    }

    /// <summary>
    /// Returns 0 without reading the operands.
    /// </summary>
    internal static unsafe int ExecuteOperatorStub(CXpsOperatorExecutor* executor, lv* operands)
    {
        return 0;
    }

    internal static unsafe int ExecuteOperatorStubAlt(CXpsOperatorExecutor* executor, lv* operands)
    {
        return 0;
    }

    /// <summary>
    /// Calls igu first and discards its result, then returns whatever ihl reports for the same
    /// operands.
    /// </summary>
    internal static unsafe int ExecuteXpsOperator(CXpsOperatorExecutor* executor, lv* operands)
    {
        igu(executor, operands);
        return ihl(executor, operands);
    }

    internal static unsafe CPdfXObjectImage* GetXObjectImagePointer(NativeCppBlock119* handle)
    {
        return *(CPdfXObjectImage**)handle;
    }

    /// <summary>
    /// Frees the StringBuilder's GCHandle and zeroes the slot; the handle must have come from
    /// AllocStringBuilderHandle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeStringBuilderHandle(ads* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gcHandle.Free();
        *(ulong*)handle = 0uL;
    }

    /// <summary>
    /// Same 56-byte stride as GetPathElementAt.
    /// </summary>
    internal static unsafe CXpsGraphics.TPathElement* GetPathElementAtCopy(adp* handle, ulong position)
    {
        return (CXpsGraphics.TPathElement*)(position * 56 + (*(ulong*)handle));
    }

    internal static unsafe CPdfResourceCache* GetResourceCachePointer(NativeCppBlock100* handle)
    {
        return *(CPdfResourceCache**)handle;
    }

    /// <summary>
    /// Operands are an array of 8-byte object pointers: position 3 gives base + 24, the address of
    /// the fourth pointer, not the object itself.
    /// </summary>
    internal static unsafe CPdfObject** GetOperandAt(lv* handle, ulong position)
    {
        return (CPdfObject**)(position * 8 + (*(ulong*)handle));
    }

    internal static unsafe CPdfObject* GetObjectPointer(NativeCppBlock065* handle)
    {
        return *(CPdfObject**)handle;
    }

    /// <summary>
    /// Same 56-byte stride as GetPathElementAt.
    /// </summary>
    internal static unsafe CXpsGraphics.TPathElement* GetPathElementAtCopyAlt(adp* handle, ulong position)
    {
        return (CXpsGraphics.TPathElement*)(position * 56 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same 8-byte stride as GetOperandAt.
    /// </summary>
    internal static unsafe CPdfObject** GetOperandAtAlt(lv* handle, ulong position)
    {
        return (CPdfObject**)(position * 8 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian6(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Decides visibility from bits of the value ixq returns: bit value 2 hides the annotation in
    /// every mode; for print, bit value 4 must be set; otherwise, bit value 32 must be clear.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsAnnotationVisible(CPdfAnnotation* annotation, [MarshalAs(UnmanagedType.U1)] bool print)
    {
        int isVisible;
        // Checked first, so bit value 2 overrides the other bits: a value of 6 gives false even
        // when printing.
        if ((ixq(annotation) & 2) != 0)
        {
            isVisible = 0;
        }
        else
        {
            // Worked values: 4 with print true gives 1; 32 with print false inverts bit 5 to 0; 0
            // with print false gives 1 and so is visible.
            isVisible = (print ? ((int)((uint)(ixq(annotation) >> 2) & 1u)) : ((int)((byte)(~(ixq(annotation) >> 5)) & 1)));
        }
        return (byte)isVisible != 0;
    }

    internal static unsafe CPdfAnnotationAppearance* GetAppearancePointer(NativeCppBlock005* handle)
    {
        return *(CPdfAnnotationAppearance**)handle;
    }

    /// <summary>
    /// Zeroes the appearance pointer slot without releasing the appearance.
    /// </summary>
    internal static unsafe NativeCppBlock005* ClearAppearancePointer(NativeCppBlock005* handle)
    {
        *(ulong*)handle = 0uL;
        return handle;
    }

    /// <summary>
    /// Rects are 32 bytes apart: position 1 gives base + 32. No bounds check is made.
    /// </summary>
    internal static unsafe CPdfRect* GetRectAt(abm* handle, ulong position)
    {
        return (CPdfRect*)(position * 32 + (*(ulong*)handle));
    }

    internal static unsafe CPdfAnnotation* GetAnnotationPointer(NativeCppBlock004* handle)
    {
        return *(CPdfAnnotation**)handle;
    }

    /// <summary>
    /// Identical to GetAnnotationPointer.
    /// </summary>
    internal static unsafe CPdfAnnotation* GetAnnotationPointerCopy(NativeCppBlock004* handle)
    {
        return *(CPdfAnnotation**)handle;
    }

    /// <summary>
    /// Same 32-byte stride as GetRectAt.
    /// </summary>
    internal static unsafe CPdfRect* GetRectAtCopy(abm* handle, ulong position)
    {
        return (CPdfRect*)(position * 32 + (*(ulong*)handle));
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian7(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Casts to the base executor type and hands it to ifm.
    /// </summary>
    internal static unsafe void ExecuteCharProcOperator(CXpsCharProcOperatorExecutor* executor)
    {
        ifm((CXpsOperatorExecutor*)executor);
    }

    /// <summary>
    /// Reads the StringBuilder held by the slot's GCHandle; the target is null until
    /// SetStringBuilderTarget replaces it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Text.StringBuilder GetStringBuilderTarget(ads* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (global::System.Text.StringBuilder)gcHandle.Target;
    }

    /// <summary>
    /// Identical to GetStringBuilderTarget.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe global::System.Text.StringBuilder GetStringBuilderTargetCopy(ads* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (global::System.Text.StringBuilder)gcHandle.Target;
    }

    /// <summary>
    /// Changes the target of the existing handle instead of allocating a new one, so
    /// AllocStringBuilderHandle must run first.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ads* SetStringBuilderTarget(ads* handle, global::System.Text.StringBuilder t)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gcHandle.Target = t;
        return handle;
    }

    /// <summary>
    /// Allocates a GCHandle with a null target, so later calls only retarget it; pair with
    /// FreeStringBuilderHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ads* AllocStringBuilderHandle(ads* handle)
    {
        global::System.IntPtr intPtr = (nint)global::System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(ulong*)handle = (ulong)intPtr.ToPointer();
        return handle;
    }

    /// <summary>
    /// Same big-endian packing as PackBytesBigEndian1.
    /// </summary>
    internal static uint PackBytesBigEndian8(byte b0, byte b1, byte b2, byte b3)
    {
        return (uint)((int)((int)(((b0 << 8) | b1) << 8) | b2) << 8) | b3;
    }

    /// <summary>
    /// Returns -999 without reading its arguments.
    /// </summary>
    internal static unsafe int ProcessImageData(CPdfXObjectStream.CDataHandler* dataHandler, IPdfImageData* data, CPdfMatrix* ctm)
    {
        return -999;
    }

    /// <summary>
    /// Reports no pending data for every handler.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasPendingData(CPdfXObjectStream.CDataHandler* dataHandler)
    {
        return false;
    }

    /// <summary>
    /// Reports a size of 0 for every handler.
    /// </summary>
    internal static unsafe ulong GetDataHandlerSize(CPdfXObjectStream.CDataHandler* dataHandler)
    {
        return 0uL;
    }

    /// <summary>
    /// Returns -997 without reading its arguments.
    /// </summary>
    internal static unsafe int RenderDataHandler(CPdfXObjectStream.CDataHandler* dataHandler, CPdfOperatorExecutor* exec, CPdfGraphics* graphics)
    {
        return -997;
    }

    /// <summary>
    /// Returns false for every handler and matrix.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ShouldSkipCtm(CPdfXObjectStream.CDataHandler* dataHandler, CPdfMatrix* ctm)
    {
        return false;
    }

    /// <summary>
    /// Returns null for every handler.
    /// </summary>
    internal static unsafe CPdfXObjectImage* GetDataHandlerImage(CPdfXObjectStream.CDataHandler* dataHandler)
    {
        return null;
    }

    /// <summary>
    /// Raised when cleanup after a failed load throws too; it carries both the original and the
    /// cleanup exception.
    /// </summary>
    internal static void ThrowNestedLoadFailure(Exception innerException, Exception nestedException)
    {
        throw new i.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadFailure(string errorMessage)
    {
        throw new i.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadFailureWithInner(string errorMessage, Exception innerException)
    {
        throw new i.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to ModuleUninitializer; RegisterUnloadEvents uses it to hook
    /// OnDomainUnload.
    /// </summary>
    internal static void RegisterUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Reasons 0 and 1 return false; every other value of __scrt_native_dllmain_reason returns
    /// true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        switch (__scrt_native_dllmain_reason)
        {
            case 0u:
            case 1u:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Returns 0 whatever the cookie is.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe int ExitCallbackStub(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when imf() holds and fkt is clear, or when img() holds, fkz is clear and native startup
    /// has not begun; RunNativeExit clears fkt and fkz.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunNativeExit()
    {
        int shouldRun;
        if ((imf() && !fkt) || (img() && !fkz && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_not_started))
        {
            shouldRun = 1;
        }
        else
        {
            shouldRun = 0;
        }
        return (byte)shouldRun != 0;
    }

    /// <summary>
    /// Returns fkr as it stands.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeInitialized()
    {
        return fkr;
    }

    /// <summary>
    /// Clearing fkv makes OnDomainUnload skip its cleanup.
    /// </summary>
    internal static void ResetNativeFlagV()
    {
        fkv = 0;
    }

    /// <summary>
    /// Clearing fkm lets OnDomainUnload run its cleanup once more.
    /// </summary>
    internal static void ResetNativeFlagM()
    {
        fkm = 0;
    }

    internal static void ResetNativeFlagX()
    {
        fkx = false;
    }

    /// <summary>
    /// Resets the field to its default Progress value, as the other Reset methods do for theirs.
    /// </summary>
    internal static void ResetProgressY()
    {
        fky = default(Progress);
    }

    internal static void ResetProgressO()
    {
        fko = default(Progress);
    }

    internal static void ResetProgressA()
    {
        fla = default(Progress);
    }

    internal static void ResetProgressQ()
    {
        fkq = default(Progress);
    }

    /// <summary>
    /// Stores a stage message before calling imj, so a failure in imj is reported with this text.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* languageSupport)
    {
        SetLoadErrorMessage((ErrorMessageHandle*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        imj();
    }

    /// <summary>
    /// Sets the stage message, then hooks OnDomainUnload through RegisterUninitializer.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(LanguageSupport* languageSupport)
    {
        SetLoadErrorMessage((ErrorMessageHandle*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializer(OnDomainUnload);
    }

    [System.Security.SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback and clears fkt; _cexit runs only while fkw is set, and fkw is then
    /// cleared with the startup state reset, so a repeat call skips _cexit.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int RunNativeExit(void* cookie)
    {
        _exit_callback();
        fkt = false;
        if (fkw)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_not_started;
            fkw = false;
        }
        fkz = false;
        return 0;
    }

    /// <summary>
    /// Handles unload at most once per arming: it acts only while fkv is non-zero, and the Exchange
    /// on fkm turns away any later call until ResetNativeFlagM.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    internal static void OnDomainUnload(object sender, EventArgs e)
    {
        // Exchange sets fkm to 1 and returns the old value, so of two racing calls only the one
        // that saw 0 continues.
        if (fkv != 0 && Interlocked.Exchange(ref fkm, 1) == 0)
        {
            // The decrement result is taken before the exit callback runs, but ina is called only
            // after it, when this was the last reference.
            bool wasLastReference = Interlocked.Decrement(ref fku) == 0;
            RunAppExitCallback();
            if (wasLastReference)
            {
                ina();
            }
        }
    }

    /// <summary>
    /// Undoes the reference LoadNativeModule took: runs the app exit callback and calls ina when
    /// the count reaches zero.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void ReleaseDomainReference(LanguageSupport* languageSupport, Exception innerException)
    {
        // An exception here is thrown again as a nested-load exception that also carries the load
        // failure.
        try
        {
            bool wasLastReference = Interlocked.Decrement(ref fku) == 0;
            RunAppExitCallback();
            if (wasLastReference)
            {
                ina();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedLoadFailure(innerException, nestedException);
        }
        catch
        {
            ThrowNestedLoadFailure(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the message slot at the start of the block; SetLoadErrorMessage and
    /// GetLoadErrorMessage need it to exist.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe LanguageSupport* AllocLanguageSupportHandle(LanguageSupport* languageSupport)
    {
        AllocErrorMessageHandle((ErrorMessageHandle*)languageSupport);
        return languageSupport;
    }

    /// <summary>
    /// Frees the message handle and zeroes its slot.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe void FreeLanguageSupportHandle(LanguageSupport* languageSupport)
    {
        FreeErrorMessageHandle((ErrorMessageHandle*)languageSupport);
    }

    /// <summary>
    /// Loads the module under a counted reference; on any failure it drops that reference and
    /// throws ModuleLoadException with the last stored stage message.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [System.Security.SecurityCritical]
    internal static unsafe void LoadNativeModule(LanguageSupport* languageSupport)
    {
        // Tells the catch blocks whether fku was incremented, so a failure before the increment
        // does not decrement it.
        bool referenceTaken = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetLoadErrorMessage((ErrorMessageHandle*)languageSupport, "The C++ module failed to load.\n");
            // The increment sits in a finally block, which thread aborts do not interrupt, so the
            // count and referenceTaken stay in step.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref fku);
                referenceTaken = true;
            }
            // Stages run by imx can store their own messages, as InitializeDefaultAppDomain and
            // RegisterUnloadEvents do, so the thrown message names the last stage that began.
            imx(languageSupport);
        }
        catch (Exception innerException)
        {
            // Drops the reference only if it was taken, before the failure is thrown.
            if (referenceTaken)
            {
                ReleaseDomainReference(languageSupport, innerException);
            }
            ThrowModuleLoadFailureWithInner(GetLoadErrorMessage((ErrorMessageHandle*)languageSupport), innerException);
        }
        catch
        {
            if (referenceTaken)
            {
                ReleaseDomainReference(languageSupport, null);
            }
            ThrowModuleLoadFailureWithInner(GetLoadErrorMessage((ErrorMessageHandle*)languageSupport), null);
        }
    }

    /// <summary>
    /// Reads the current stage message from the GCHandle slot; it is null until SetLoadErrorMessage
    /// runs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetLoadErrorMessage(ErrorMessageHandle* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        return (string)gcHandle.Target;
    }

    /// <summary>
    /// Retargets the existing handle, so AllocErrorMessageHandle must run first.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ErrorMessageHandle* SetLoadErrorMessage(ErrorMessageHandle* handle, string t)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gcHandle.Target = t;
        return handle;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeErrorMessageHandle(ErrorMessageHandle* handle)
    {
        global::System.IntPtr intPtr = new global::System.IntPtr(*(long*)handle);
        global::System.Runtime.InteropServices.GCHandle gcHandle = (global::System.Runtime.InteropServices.GCHandle)intPtr;
        gcHandle.Free();
        *(ulong*)handle = 0uL;
    }

    /// <summary>
    /// Starts the handle with a null target; SetLoadErrorMessage fills it in later.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ErrorMessageHandle* AllocErrorMessageHandle(ErrorMessageHandle* handle)
    {
        global::System.IntPtr intPtr = (nint)global::System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(ulong*)handle = (ulong)intPtr.ToPointer();
        return handle;
    }

    /// <summary>
    /// Returns null when fmy is zero; otherwise it rebuilds the GCHandle from fmy and returns it
    /// boxed.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ValueType GetStoredValue()
    {
        if (fmy != 0L)
        {
            global::System.IntPtr intPtr = new global::System.IntPtr(fmy);
            return global::System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    /// <summary>
    /// Clears fmy before handing the value to inm.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void SetStoredValue(object value)
    {
        fmy = 0L;
        inm(value);
    }

    /// <summary>
    /// True only when inn() returns a non-null lock object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLockObject()
    {
        int hasLockObject;
        if (inn() == null)
        {
            hasLockObject = 0;
        }
        else
        {
            hasLockObject = 1;
        }
        return (byte)hasLockObject != 0;
    }

    /// <summary>
    /// Creates the lock object on first use and counts nested entries: two calls give fmz = 2.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void EnterLockCount()
    {
        // A new lock object restarts the count at 0, so an old count cannot survive a replaced
        // lock.
        if (!HasLockObject())
        {
            SetStoredValue(new object());
            fmz = 0;
        }
        fmz++;
    }

    /// <summary>
    /// Pairs with EnterLockCount: from fmz = 2, two calls bring it to 0, and only the call that
    /// reaches 0 runs ino.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ExitLockCount()
    {
        fmz--;
        if (fmz == 0)
        {
            ino();
        }
    }

    /// <summary>
    /// Monitor.Enter on the shared lock object; each call must be matched by ExitMonitor on the
    /// same thread.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnterMonitor()
    {
        Monitor.Enter(inn());
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ExitMonitor()
    {
        Monitor.Exit(inn());
    }

    /// <summary>
    /// Enters the monitor only when a lock object exists and reports whether it did.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterMonitor()
    {
        bool result = false;
        if (HasLockObject())
        {
            EnterMonitor();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Exits only when a lock object exists and reports whether it did.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitMonitor()
    {
        bool result = false;
        if (HasLockObject())
        {
            ExitMonitor();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Takes one count on the lock object, creating it if needed, and reports whether it now
    /// exists.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureLockObject()
    {
        EnterLockCount();
        return HasLockObject();
    }

    /// <summary>
    /// Gives back one count taken by EnsureLockObject.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void ReleaseLockCount()
    {
        ExitLockCount();
    }

    /// <summary>
    /// Sets up an empty exit list: 256 bytes hold 32 entries of 8 bytes, begin and end share the
    /// encoded start, and the result is 1 only when the lock object exists.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        if (EnsureLockObject())
        {
            // Marshal.AllocHGlobal memory is unmanaged and is not collected by the GC.
            global::System.IntPtr intPtr = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            fmw = (delegate*<void>*)EncodePointer((void*)intPtr);
            fna = fmw;
            fmx = 32uL;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup as _initatexit_m for the app-domain list, but it returns 1 even when no lock
    /// object exists and nothing was allocated.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal unsafe static int _initatexit_app_domain()
    {
        if (EnsureLockObject())
        {
            global::System.IntPtr intPtr = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer((void*)intPtr);
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }
        return 1;
    }

    /// <summary>
    /// Uses the module that defines ModuleLoader.ThisModule, so tokens resolve against this
    /// assembly.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ModuleLoader.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a method token, resolves it in this module, and returns that
    /// method's native entry point.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        // The cast to int keeps only the low 32 bits of the value, which is where the token is
        // held.
        global::System.IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken)
            .GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}

namespace PDF
{
    /// <summary>
    /// Carries a native status code as an exception; Code returns it unchanged.
    /// </summary>
    public class Error : Exception
    {
        private int mCode;

        public Error(int code)
        {
            mCode = code;
        }

        /// <summary>
        /// Throws for every non-zero code except OperationCanceled; 0 and a cancel code return
        /// quietly, and ThrowIfCancelled handles the cancel code.
        /// </summary>
        public static void ThrowIfError(int error)
        {
            if (error != 0 && error != (int)ErrorCode.OperationCanceled)
            {
                throw new Error(error);
            }
        }

        /// <summary>
        /// Only the OperationCanceled code becomes OperationCanceledException; every other code
        /// returns quietly.
        /// </summary>
        public static void ThrowIfCancelled(int error)
        {
            if (error != 0 && error == (int)ErrorCode.OperationCanceled)
            {
                throw new OperationCanceledException();
            }
        }

        public int Code => mCode;
    }

    /// <summary>
    /// Both the public fields and the X and Y properties expose the same two values.
    /// </summary>
    public struct Point
    {
        public double x;

        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X => x;

        public double Y => y;
    }

    /// <summary>
    /// Four corners of a piece of text on the page, in the order the engine gives them.
    /// </summary>
    public struct Quadrilateral
    {
        public Point Point1;

        public Point Point2;

        public Point Point3;

        public Point Point4;
    }

    public partial struct Matrix
    {
        /// <summary>
        /// ScaleX, ShearY, ShearX, ScaleY, TranslateX and TranslateY hold a, b, c, d, e and f of
        /// the mapping x' = a·x + c·y + e, y' = b·x + d·y + f.
        /// </summary>
        public double ScaleX;

        public double ShearY;

        public double ShearX;

        public double ScaleY;

        public double TranslateX;

        public double TranslateY;

        /// <summary>
        /// Arguments come in a, b, c, d, e, f order; for example (2, 0, 0, 2, 10, 5) scales by 2
        /// and then moves by (10, 5).
        /// </summary>
        public Matrix(double scaleX, double shearY, double shearX, double scaleY, double translateX, double translateY)
        {
            this.ScaleX = scaleX;
            this.ShearY = shearY;
            this.ShearX = shearX;
            this.ScaleY = scaleY;
            this.TranslateX = translateX;
            this.TranslateY = translateY;
        }

        /// <summary>
        /// pt is a copy, so the caller's point is unchanged and the mapped point is returned.
        /// </summary>
        public Point ConvertPoint(Point pt)
        {
            ConvertPoint(ref pt.x, ref pt.y);
            return pt;
        }

        /// <summary>
        /// Maps the point in place: with (2, 0, 0, 2, 10, 5), (3, 4) becomes (16, 13).
        /// </summary>
        public void ConvertPoint(ref double x, ref double y)
        {
            double scaleX = ScaleX;
            double shearY = ShearY;
            double shearX = ShearX;
            double scaleY = ScaleY;
            double translateX = TranslateX;
            double translateY = TranslateY;
            double oldX = x;
            double oldY = y;
            // Both old coordinates are read before x and y are written, which keeps the mapping
            // correct when x and y refer to the same variable.
            double newX = oldY * shearX + oldX * scaleX + translateX;
            double newY = oldY * scaleY + oldX * shearY + translateY;
            x = newX;
            y = newY;
        }

        /// <summary>
        /// Leaves out translation, so a direction or offset is only scaled and sheared: with (2, 0,
        /// 0, 2, 10, 5), (3, 4) becomes (6, 8).
        /// </summary>
        public Point ConvertVector(Point vec)
        {
            double scaleX = ScaleX;
            double shearY = ShearY;
            double shearX = ShearX;
            double scaleY = ScaleY;
            double x = vec.x;
            double y = vec.y;
            Point result = default(Point);
            result.x = y * shearX + x * scaleX;
            result.y = y * scaleY + x * shearY;
            return result;
        }

        /// <summary>
        /// Gives the same result as ConvertPoint, written as an operator.
        /// </summary>
        public static Point operator *(Point p, Matrix t)
        {
            double a = t.ScaleX;
            double b = t.ShearY;
            double c = t.ShearX;
            double d = t.ScaleY;
            double e = t.TranslateX;
            double f = t.TranslateY;
            double x = p.x;
            double y = p.y;
            Point result = default(Point);
            result.x = y * c + x * a + e;
            result.y = y * d + x * b + f;
            return result;
        }

        /// <summary>
        /// Maps every point to itself.
        /// </summary>
        public static Matrix Identity => new Matrix(1.0, 0.0, 0.0, 1.0, 0.0, 0.0);

        /// <summary>
        /// The transformation that applies l first and then r, as a point on the left (Point * Matrix) meets them.
        /// </summary>
        public static Matrix operator *(Matrix l, Matrix r)
        {
            // Scaling by 2 times translation by (10, 0) maps (1, 1) to (12, 2); the reverse order
            // maps it to (22, 2), because the translation is then scaled to 20.
            return new Matrix(
                l.ScaleX * r.ScaleX + l.ShearY * r.ShearX,
                l.ScaleX * r.ShearY + l.ShearY * r.ScaleY,
                l.ShearX * r.ScaleX + l.ScaleY * r.ShearX,
                l.ShearX * r.ShearY + l.ScaleY * r.ScaleY,
                l.TranslateX * r.ScaleX + l.TranslateY * r.ShearX + r.TranslateX,
                l.TranslateX * r.ShearY + l.TranslateY * r.ScaleY + r.TranslateY);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(Matrix l, Matrix r)
        {
            return !(l == r);
        }

        /// <summary>
        /// Compares all six values exactly, with no tolerance: a matrix holding NaN is unequal to
        /// itself, and 0.0 equals -0.0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(Matrix l, Matrix r)
        {
            return (byte)((l.ScaleX == r.ScaleX && l.ShearY == r.ShearY && l.ShearX == r.ShearX && l.ScaleY == r.ScaleY && l.TranslateX == r.TranslateX && l.TranslateY == r.TranslateY) ? 1 : 0) != 0;
        }
    }

    /// <summary>
    /// Y grows upward: Top is the upper-right y and Bottom the lower-left y. The corners are stored
    /// as given and not reordered.
    /// </summary>
    public struct Rect
    {
        private Point mLowerLeft;

        private Point mUpperRight;

        public Rect(Point lowerLeft, Point upperRight)
        {
            mLowerLeft = lowerLeft;
            mUpperRight = upperRight;
        }

        /// <summary>A rect of that size whose lower left corner is the origin.</summary>
        public Rect(double width, double height) : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Rect(10, 20, 30, 40) gives lower left (10, 20) and upper right (40, 60).
        /// </summary>
        public Rect(double left, double bottom, double width, double height)
            : this(new Point(left, bottom), new Point(left + width, bottom + height))
        {
        }

        public double Top => mUpperRight.y;

        public double Bottom => mLowerLeft.y;

        public double Left => mLowerLeft.x;

        public double Right => mUpperRight.x;

        public Point LowerLeft => mLowerLeft;

        public Point UpperRight => mUpperRight;

        /// <summary>
        /// Width and Height are corner differences, so swapped corners give negative values.
        /// </summary>
        public double Width => mUpperRight.x - mLowerLeft.x;

        public double Height => mUpperRight.y - mLowerLeft.y;
    }
}
