/*
 * Connects managed code to native PDF objects through small pointer and handle helpers. Most
 * members treat the first eight bytes of a native wrapper as one pointer. Readers dereference it,
 * clearers and resets store zero, and setters and assigners store a new address. Slot helpers add
 * position times 8 to a base pointer held by an array. Managed objects given to native code are
 * held in GCHandles whose IntPtr sits in a slot: alloc must come first, set and get follow, and
 * free releases the handle and zeroes the slot. Destroy helpers always run an object's teardown
 * and free its memory only when bit 0 of flags is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;

internal partial class Module1
{
	/// <summary>
	/// Allocates a normal GCHandle with no target and stores its IntPtr in the slot's first eight
	/// bytes, overwriting any earlier value. The slot is returned so the call can be chained.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe WeakNameDictionaryHandle* AllocateHandle(WeakNameDictionaryHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	/// <summary>
	/// Treats the iterator as holding one entry pointer and returns it; an iterator that was reset
	/// to zero yields null.
	/// </summary>
	internal static unsafe WeakNameEntry* ReadPointer(HandleUf.ConstNodeIterator* pointer) => *(WeakNameEntry**)pointer;

	/// <summary>
	/// Two iterators are equal when their stored node pointers match, so two reset iterators (both
	/// zero) compare equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ArePointersEqual(HandleUf.ConstNodeIterator* pointer, HandleUf.ConstNodeIterator* it) => *(long*)pointer == *(long*)it;

	/// <summary>
	/// Gives the const iterator the same position as the mutable one by copying the raw node
	/// pointer; target is returned for chaining.
	/// </summary>
	internal static unsafe HandleUf.ConstNodeIterator* CopyPointer(HandleUf.NodeIterator* source, HandleUf.ConstNodeIterator* target)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	/// <summary>
	/// Zero is the cleared position for these iterators; the tree argument is not read.
	/// </summary>
	internal static unsafe HandleUf.NodeIterator* ResetPointer(HandleUf* tree, HandleUf.NodeIterator* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	internal static unsafe void ReleaseTree(HandleUf* tree) => DestroyTreeNodes(tree);

	internal static unsafe ReferencedBlock* ReadPqPointer(NativeCppBlock092* pointer) => *(ReferencedBlock**)pointer;

	/// <summary>
	/// Points the iterator at node by storing its address. The tree is not read, so nothing here
	/// checks that node belongs to it.
	/// </summary>
	internal static unsafe HandleUf.ConstNodeIterator* AssignNodePointer(HandleUf.ConstNodeIterator* pointer, HandleUf* tree, HandleUf.TNode* node)
	{
		*(long*)pointer = (long)node;
		return pointer;
	}

	internal static unsafe HandleUf.NodeIterator* AssignNodeIterator(HandleUf.NodeIterator* iterator, HandleUf* tree, HandleUf.TNode* node)
	{
		*(long*)iterator = (long)node;
		return iterator;
	}

	/// <summary>
	/// Runs the entry teardown first, then frees the node's 48 bytes only when bit 0 of flags is
	/// set. With flags 0 the memory stays with the caller; with flags 1 the returned pointer refers
	/// to freed memory and must not be dereferenced.
	/// </summary>
	internal static unsafe void* DestroyNode(HandleUf.TNode* node, uint flags)
	{
		DestroyWeakNameEntry((WeakNameEntry*)node);
		if ((flags & 1u) != 0u)
		{
			delete((void*)node, 48ul);
		}
		return node;
	}

	/// <summary>
	/// Same teardown as DestroyNode with flags 0: the contents are destroyed and the memory is
	/// kept.
	/// </summary>
	internal static unsafe void FinalizeNode(HandleUf.TNode* node) => DestroyWeakNameEntry((WeakNameEntry*)node);

	/// <summary>
	/// Packs four bytes with b0 in the top eight bits; for example (0x12, 0x34, 0x56, 0x78) gives
	/// 0x12345678. Each shift by 8 makes room for the next byte, so no bits overlap.
	/// </summary>
	internal static uint PackBytesA(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	/// <summary>
	/// A null or empty sequence does nothing. For each item, in enumeration order, the managed
	/// configuration callback runs first, and then the item is passed with the same observer to the
	/// single-item overload.
	/// </summary>
	internal static unsafe void NotifyOptionalContentItems(CPdfOptionalContentObserver* observer, IEnumerable<PDF.OptionalContent.Item> items)
	{
		if (items != null)
		{
			IEnumerator<PDF.OptionalContent.Item> enumerator = items.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					enumerator.Current.OnConfigurationChanged();
					NotifyOptionalContentItems(observer, enumerator.Current);
				}
				while (enumerator.MoveNext());
			}
		}
	}

	/// <summary>
	/// Rebuilds the GCHandle from the stored IntPtr and casts its target. A null target gives null,
	/// and a target of another type throws InvalidCastException. The slot must have been filled by
	/// the alloc call and not freed, because a zero IntPtr cannot be converted back into a handle.
	/// The WeakReference still lets the optional content itself be collected.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe WeakReference<PDF.OptionalContent> GetOptionalContentWeakRef(OptionalContentWeakHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (WeakReference<PDF.OptionalContent>)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle instead of allocating a new one, so the slot value stays the
	/// same and repeated sets create no extra handles.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe OptionalContentWeakHandle* SetOptionalContentWeakRef(OptionalContentWeakHandle* slot, WeakReference<PDF.OptionalContent> t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Target = t;
		return slot;
	}

	/// <summary>
	/// Frees the handle, then zeroes the slot so the stale IntPtr is not kept.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeOptionalContentHandle(OptionalContentWeakHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts the slot with an empty handle; a set call must follow before get returns anything but
	/// null.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe OptionalContentWeakHandle* AllocOptionalContentHandle(OptionalContentWeakHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	/// <summary>
	/// Reads the array's base pointer from its first eight bytes and adds position times 8, the
	/// width of one pointer element. Position 3 on base 0x1000 gives 0x1018. There is no bounds
	/// check, so callers must keep position below the element count.
	/// </summary>
	internal static unsafe NativeCppBlock064* ElementAddress(OcgTreeArray* array, ulong position) => (NativeCppBlock064*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe CPdfOCGTree* ReadTreePointer(NativeCppBlock064* pointer) => *(CPdfOCGTree**)pointer;

	/// <summary>
	/// Zeroes the element so it no longer refers to a tree; the tree itself is not released here.
	/// </summary>
	internal static unsafe NativeCppBlock064* ClearTreePointer(NativeCppBlock064* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfObjectIdentifier* ReadIdentifierPointer(HandleFz.ConstNodeIterator* pointer) => *(CPdfObjectIdentifier**)pointer;

	/// <summary>
	/// Equal when both stored node pointers match; two cleared iterators are equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreIteratorsEqual(HandleFz.ConstNodeIterator* pointer, HandleFz.ConstNodeIterator* it) => *(long*)pointer == *(long*)it;

	internal static unsafe HandleFz.ConstNodeIterator* CopyIterator(HandleFz.NodeIterator* source, HandleFz.ConstNodeIterator* target)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	/// <summary>
	/// Clears the iterator to zero; owner is not read.
	/// </summary>
	internal static unsafe HandleFz.NodeIterator* ResetIterator(HandleDk* owner, HandleFz.NodeIterator* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	internal static unsafe CPdfOptionalContentGroup* ReadOptionalContentGroup(NativeCppBlock068* pointer) => *(CPdfOptionalContentGroup**)pointer;

	/// <summary>
	/// Only the stored group pointer is zeroed; the group itself is not released by this call.
	/// </summary>
	internal static unsafe NativeCppBlock068* ClearOptionalContentGroup(NativeCppBlock068* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Same arithmetic as ElementAddress: base plus position times 8.
	/// </summary>
	internal static unsafe NativeCppBlock064* ElementAddressAlt(OcgTreeArray* array, ulong position) => (NativeCppBlock064*)((long)(position * 8ul) + *(long*)array);

	/// <summary>
	/// Stores the node's address as the iterator position; tree is not read.
	/// </summary>
	internal static unsafe HandleFz.ConstNodeIterator* AssignIdentifierNode(HandleFz.ConstNodeIterator* pointer, HandleFz* tree, HandleFz.TNode* node)
	{
		*(long*)pointer = (long)node;
		return pointer;
	}

	internal static unsafe HandleFz.NodeIterator* ResetTreeIterator(HandleFz* tree, HandleFz.NodeIterator* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	internal static unsafe HandleFz.NodeIterator* AssignTreeIterator(HandleFz.NodeIterator* iterator, HandleFz* tree, HandleFz.TNode* node)
	{
		*(long*)iterator = (long)node;
		return iterator;
	}

	/// <summary>
	/// Same packing as PackBytesA: the first argument ends up in the top eight bits.
	/// </summary>
	internal static uint PackBytesB(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	internal static unsafe CPdfOutlineItem* ReadOutlineItem(NativeCppBlock070* pointer) => *(CPdfOutlineItem**)pointer;

	internal static unsafe NativeCppBlock070* ClearOutlineItem(NativeCppBlock070* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Returns the address of the element rather than the item, so callers can read or replace the
	/// stored pointer. Position 2 lands 16 bytes past the base.
	/// </summary>
	internal static unsafe CPdfOutlineItem** OutlineItemSlot(OutlineItemArray* array, ulong position) => (CPdfOutlineItem**)((long)(position * 8ul) + *(long*)array);

	internal static unsafe CPdfOutlineItem** OutlineItemSlotAlt(OutlineItemArray* array, ulong position) => (CPdfOutlineItem**)((long)(position * 8ul) + *(long*)array);

	internal static uint PackBytesC(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	/// <summary>
	/// Forwards with the boolean argument false; the int returned is the status from the full
	/// overload.
	/// </summary>
	internal static unsafe int WriteRichTextStyle(CPdfRichTextStyle* style, CPdfAsciiStringBuffer* output) => WriteRichTextStyle(style, false, output);

	internal static unsafe CPdfRichTextStyle* ReadRichTextStyle(CPdfRichTextElementExtension* extension) => *(CPdfRichTextStyle**)extension;

	internal static unsafe CPdfLayoutRoot* GetLayoutRoot(CPdfLayoutElement* element) => FindLayoutRoot(element);

	/// <summary>
	/// Passes null for the style and for both trailing parameters of the full overload.
	/// </summary>
	internal static unsafe int LayoutToBlock(CPdfLayoutRoot* root, CPdfVariableTextBlock** result) => LayoutToStyledBlock(root, null, null, null, result);

	internal static unsafe int LayoutToStyledBlock(CPdfLayoutRoot* root, CPdfRichTextStyle* style, CPdfVariableTextBlock** result) => LayoutToStyledBlock(root, style, null, null, result);

	/// <summary>
	/// Passes the point and style through and null for the two extra parameters.
	/// </summary>
	internal static unsafe int LayoutPageAtPoint(CPdfPageLayoutRoot* root, CPdfPoint pt, CPdfRichTextStyle* style, CPdfVariableTextBlock** result) => LayoutPageAtPoint(root, pt, style, null, null, result);

	/// <summary>
	/// Reuses the XObject setter by reinterpreting the image layout pointer, so the setter reads
	/// the image layout's memory through the XObject layout type.
	/// </summary>
	internal static unsafe int SetImageXObject(CPdfImageLayout* layout, CPdfObjectIdentifier* id) => SetXObjectLayoutObject((CPdfXObjectLayout*)layout, id);

	/// <summary>
	/// Uses the default value of the pixel format.
	/// </summary>
	internal static unsafe int SetImageBitmap(CPdfImageLayout* layout, TPdfBitmap* bmp) => SetImageBitmap(layout, default(TPdfPixelFormat), bmp);

	/// <summary>
	/// Replaces the range that starts at offset 0 and spans the current length, which is the whole
	/// text. A 12-character block gives [0, 12); an empty block gives [0, 0), which becomes an
	/// insertion at the start.
	/// </summary>
	internal static unsafe int SetBlockText(CPdfVariableTextBlock* block, NativeTextBuffer* text, [MarshalAs(UnmanagedType.U1)] bool useSoftBreaks) => ReplaceBlockText(block, 0ul, GetBlockTextLength(block), text, null, useSoftBreaks);

	/// <summary>
	/// Forwards with the boolean argument false.
	/// </summary>
	internal static unsafe int GetBlockRange(CPdfVariableTextBlock* block, ulong offset, ulong length, ObjectHandleAlt** result) => GetBlockRange(block, offset, length, false, result);

	internal static unsafe CPdfShadingLayout* ReadShadingLayout(NativeCppBlock102* pointer) => *(CPdfShadingLayout**)pointer;

	/// <summary>
	/// Only the stored pointer is zeroed; the shading layout is not released by this call.
	/// </summary>
	internal static unsafe NativeCppBlock102* ClearShadingLayout(NativeCppBlock102* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfXObjectLayout* ReadXObjectLayout(NativeCppBlock120* pointer) => *(CPdfXObjectLayout**)pointer;

	internal static unsafe NativeCppBlock120* ClearXObjectLayout(NativeCppBlock120* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfImageLayout* ReadImageLayout(NativeCppBlock045* pointer) => *(CPdfImageLayout**)pointer;

	internal static unsafe NativeCppBlock045* ClearImageLayout(NativeCppBlock045* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfVariableTextBlock* ReadVariableTextBlock(NativeCppBlock117* pointer) => *(CPdfVariableTextBlock**)pointer;

	internal static unsafe NativeCppBlock117* ClearVariableTextBlock(NativeCppBlock117* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfFormLayoutRoot* ReadFormLayoutRoot(NativeCppBlock042* pointer) => *(CPdfFormLayoutRoot**)pointer;

	internal static unsafe NativeCppBlock042* ClearFormLayoutRoot(NativeCppBlock042* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe LayoutRootHandle* GetLayoutRootFromHandle(LayoutRootHandle* handle) => ResolveLayoutRoot(handle);

	internal static unsafe CPdfPathLayout* ReadPathLayout(NativeCppBlock079* pointer) => *(CPdfPathLayout**)pointer;

	internal static unsafe NativeCppBlock079* ClearPathLayout(NativeCppBlock079* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Same base-plus-position-times-8 arithmetic as ElementAddress, applied to the block array.
	/// </summary>
	internal static unsafe NativeCppBlock051* BlockSlot(LayoutBlockArray* array, ulong position) => (NativeCppBlock051*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe CPdfLayoutBlock* ReadLayoutBlock(NativeCppBlock051* pointer) => *(CPdfLayoutBlock**)pointer;

	/// <summary>
	/// Child elements are also eight bytes wide, so position 5 is base plus 40.
	/// </summary>
	internal static unsafe NativeCppBlock026* ChildSlot(LayoutChildArray* array, ulong position) => (NativeCppBlock026*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe LayoutRootHandle* ReadLayoutRootFromChild(NativeCppBlock026* pointer) => *(LayoutRootHandle**)pointer;

	internal static unsafe NativeCppBlock051* BlockSlotAlt(LayoutBlockArray* array, ulong position) => (NativeCppBlock051*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe NativeCppBlock026* ChildSlotAlt(LayoutChildArray* array, ulong position) => (NativeCppBlock026*)((long)(position * 8ul) + *(long*)array);

	internal static uint PackBytesD(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	/// <summary>
	/// Reads the range pointer held in the iterator's first eight bytes.
	/// </summary>
	internal static unsafe CPdfLogicalStructureFragment.Range* ReadLogicalRange(LogicalRangeList.ConstIterator* iterator) => *(CPdfLogicalStructureFragment.Range**)iterator;

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreConstIteratorsEqual(LogicalRangeList.ConstIterator* iterator, LogicalRangeList.ConstIterator* it) => *(long*)iterator != *(long*)it;

	/// <summary>
	/// The argument order differs from CopyPointer: here target comes first and the source iterator
	/// second.
	/// </summary>
	internal static unsafe LogicalRangeList.ConstIterator* CopyConstIterator(LogicalRangeList.ConstIterator* target, LogicalRangeList.Iterator* it)
	{
		*(long*)target = *(long*)it;
		return target;
	}

	internal static unsafe CPdfQuadrilateral* ReadQuadrilateral(QuadrilateralList.ConstIterator* iterator) => *(CPdfQuadrilateral**)iterator;

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreQuadIteratorsEqual(QuadrilateralList.ConstIterator* iterator, QuadrilateralList.ConstIterator* it) => *(long*)iterator != *(long*)it;

	internal static unsafe QuadrilateralList.ConstIterator* CopyQuadConstIterator(QuadrilateralList.ConstIterator* target, QuadrilateralList.Iterator* it)
	{
		*(long*)target = *(long*)it;
		return target;
	}

	/// <summary>
	/// Sets the iterator to zero; list is not read.
	/// </summary>
	internal static unsafe LogicalRangeList.Iterator* ResetLogicalIterator(LogicalRangeList* list, LogicalRangeList.Iterator* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	internal static unsafe QuadrilateralList.Iterator* ResetQuadIterator(QuadrilateralList* list, QuadrilateralList.Iterator* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	/// <summary>
	/// Stores the node address as the iterator position.
	/// </summary>
	internal static unsafe LogicalRangeList.Iterator* AssignLogicalNode(LogicalRangeList.Iterator* iterator, LogicalRangeList.Node* pn)
	{
		*(long*)iterator = (long)pn;
		return iterator;
	}

	internal static unsafe QuadrilateralList.Iterator* AssignQuadNode(QuadrilateralList.Iterator* iterator, QuadrilateralList.Node* pn)
	{
		*(long*)iterator = (long)pn;
		return iterator;
	}

	internal static uint PackBytesE(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	/// <summary>
	/// Rebuilds the handle and casts its target to Task; a null target gives null.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Task GetTaskFromHandle(TaskHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (Task)handle.Target;
	}

	internal static unsafe CPdfDocument.PageRange* ReadPageRange(PageRangeHandle* pointer) => *(CPdfDocument.PageRange**)pointer;

	/// <summary>
	/// Finalizes the lock, then frees its 48 bytes only when bit 0 of flags is set. The returned
	/// pointer is not usable after a free.
	/// </summary>
	internal static unsafe void* DestroyLock(CPdfLock* pdfLock, uint flags)
	{
		FinalizeLock(pdfLock);
		if ((flags & 1u) != 0u)
		{
			delete((void*)pdfLock, 48ul);
		}
		return pdfLock;
	}

	internal static uint PackBytesF(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	/// <summary>
	/// Same pattern for a 96-byte object: the teardown always runs, and the free happens only when
	/// bit 0 is set.
	/// </summary>
	internal static unsafe void* DestroyDestination(CPdfDestination* destination, uint flags)
	{
		FinalizeDestination(destination);
		if ((flags & 1u) != 0u)
		{
			delete((void*)destination, 96ul);
		}
		return destination;
	}

	/// <summary>
	/// Releases the observer through its ref-object base type.
	/// </summary>
	internal static unsafe void ReleaseAsyncTaskObserver(CPdfAsyncTaskObserver* observer) => ReleaseRefObject((CPdfRefObjectBase*)observer);

	/// <summary>
	/// Returns true for every object without reading it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsObjectLoaded(CPdfIndirectObjectWithData* obj) => true;

	/// <summary>
	/// Returns the fixed code -999 for every call and leaves data untouched.
	/// </summary>
	internal static unsafe int GetImageDataUnsupported(CPdfIndirectObjectWithData* obj, IPdfImageData* data) => -999;

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsObjectCached(CPdfIndirectObjectWithData* obj) => true;

	/// <summary>
	/// Releases the stream through its indirect-object base type.
	/// </summary>
	internal static unsafe void ReleaseStream(CPdfStream* stream) => ReleaseIndirectObject((CPdfIndirectObjectWithData*)stream);

	internal static uint PackBytesG(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	internal static unsafe void SetEventFlag(CPdfEvent* pdfEvent, int flag)
	{
	}

	/// <summary>
	/// Passes 0, true and false for the three extra parameters of the full overload.
	/// </summary>
	internal static unsafe int OpenDocumentFile(CPdfDocumentEnvironment* environment, CPdfFile* @file, CPdfDocument** result) => OpenDocumentFile(environment, @file, 0ul, true, false, result);

	/// <summary>
	/// The mapping depends only on the incoming code, and file is not read. 12 becomes -1000, 13
	/// and 30 both become -993, 28 becomes -988, and any other value, including 0, is returned
	/// unchanged.
	/// </summary>
	internal static unsafe int MapFileWinError(CPdfFileWin* file, int defaultError)
	{
		switch (defaultError)
		{
			case 12:
				return -1000;
			case 13:
			case 30:
				return -993;
			case 28:
				return -988;
			default:
				return defaultError;
		}
	}

	/// <summary>
	/// Allocates 88 bytes and constructs the listener in place with progress and the value 1. If
	/// construction throws, the flag stays false and finally frees the raw memory before the
	/// exception propagates. A null allocation returns null without constructing anything.
	/// </summary>
	internal static unsafe CPdfProgressListenerImpl* CreateProgressListener(IProgress<float> progress)
	{
		CPdfProgressListenerImpl* listener = (CPdfProgressListenerImpl*)@new(88ul);
		bool constructed = false;
		CPdfProgressListenerImpl* result;
		try
		{
			if (listener != null)
			{
				result = ConstructProgressListener(listener, progress, 1);
			}
			else
			{
				result = null;
			}
			// Set on both branches, so the null path also skips the delete in finally.
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)listener, 88ul);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 for every call without reading its arguments.
	/// </summary>
	internal static unsafe int ReportProgressTask(CPdfProgressListenerImpl* listener, CPdfAsyncTask* task) => 0;

	internal static unsafe void ReportProgressError(CPdfProgressListenerImpl* listener, CPdfAsyncTask* task, int error)
	{
	}

	internal static unsafe void NotifyDocumentObserver(CPdfDocumentObserverImpl* observer)
	{
	}

	internal static unsafe void ReleaseOperatorExecutor(CPdfOperatorExecutor* executor) => ReleaseOperatorExecutorBase((CPdfOperatorExecutorBase*)executor);

	internal static unsafe CPdfOptionalContent* ReadOptionalContent(NativeCppBlock066* pointer) => *(CPdfOptionalContent**)pointer;

	internal static unsafe CPdfOptionalContent* ReadOptionalContentCopy(NativeCppBlock066* pointer) => *(CPdfOptionalContent**)pointer;

	internal static unsafe NativeCppBlock066* ClearOptionalContent(NativeCppBlock066* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfImportPagesTask* ReadImportPagesTask(NativeCppBlock046* pointer) => *(CPdfImportPagesTask**)pointer;

	internal static unsafe NativeCppBlock046* ClearImportPagesTask(NativeCppBlock046* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfCancellationSignalImpl* ReadCancellationSignal(NativeCppBlock011* pointer) => *(CPdfCancellationSignalImpl**)pointer;

	/// <summary>
	/// Stores obj's address, overwriting the previous pointer without releasing it.
	/// </summary>
	internal static unsafe NativeCppBlock011* SetCancellationSignal(NativeCppBlock011* pointer, CPdfCancellationSignalImpl* obj)
	{
		*(long*)pointer = (long)obj;
		return pointer;
	}

	internal static unsafe CPdfProgressListenerImpl* ReadProgressListener(NativeCppBlock083* pointer) => *(CPdfProgressListenerImpl**)pointer;

	internal static unsafe CPdfProgressListenerImpl* ReadProgressListenerAlt(NativeCppBlock083* pointer) => *(CPdfProgressListenerImpl**)pointer;

	internal static unsafe NativeCppBlock083* SetProgressListener(NativeCppBlock083* pointer, CPdfProgressListenerImpl* obj)
	{
		*(long*)pointer = (long)obj;
		return pointer;
	}

	internal static unsafe CPdfLoadDocumentObserver* ReadLoadDocumentObserver(NativeCppBlock057* pointer) => *(CPdfLoadDocumentObserver**)pointer;

	internal static unsafe CPdfLoadDocumentObserver* ReadLoadDocumentObserverAlt(NativeCppBlock057* pointer) => *(CPdfLoadDocumentObserver**)pointer;

	internal static unsafe CPdfLoadDocumentObserver* ReadLoadDocumentObserverAlt2(NativeCppBlock057* pointer) => *(CPdfLoadDocumentObserver**)pointer;

	internal static unsafe NativeCppBlock057* ClearLoadDocumentObserver(NativeCppBlock057* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Casts the handle target to the document observer; a null target gives null. The slot must
	/// hold a live handle from the alloc call.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PDF.Document.Observer GetDocumentObserver(DocumentObserverHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (PDF.Document.Observer)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle, so the slot value does not change.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe DocumentObserverHandle* SetDocumentObserver(DocumentObserverHandle* slot, PDF.Document.Observer t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Target = t;
		return slot;
	}

	/// <summary>
	/// Frees the handle, then zeroes the slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeDocumentObserverHandle(DocumentObserverHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts with an empty handle, which keeps a set observer reachable from native code until
	/// freed.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe DocumentObserverHandle* AllocDocumentObserverHandle(DocumentObserverHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	/// <summary>
	/// Casts the handle target to the progress reporter; null until a set call supplies one.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe IProgress<float> GetProgressHandle(ProgressHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (IProgress<float>)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle in place.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ProgressHandle* SetProgressHandle(ProgressHandle* slot, IProgress<float> t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Target = t;
		return slot;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeProgressHandle(ProgressHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts the slot with an empty handle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe ProgressHandle* AllocProgressHandle(ProgressHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	/// <summary>
	/// Casts the handle target to Stream; the slot must hold a live handle.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Stream GetStream(StreamHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (Stream)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle in place; the slot value is unchanged.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe StreamHandle* SetStream(StreamHandle* slot, Stream t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Target = t;
		return slot;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeStreamHandle(StreamHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts the slot with an empty handle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe StreamHandle* AllocStreamHandle(StreamHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	internal static unsafe CPdfDictionary* ReadDictionary(NativeCppBlock027* pointer) => *(CPdfDictionary**)pointer;

	internal static unsafe NativeCppBlock027* ClearDictionary(NativeCppBlock027* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfOptionalContentConfiguration* ReadOptionalContentConfiguration(NativeCppBlock067* pointer) => *(CPdfOptionalContentConfiguration**)pointer;

	internal static unsafe CPdfDocument* ReadDocument(NativeCppBlock029* pointer) => *(CPdfDocument**)pointer;

	internal static unsafe CPdfDocument* ReadDocumentAlt(NativeCppBlock029* pointer) => *(CPdfDocument**)pointer;

	internal static unsafe CPdfFile* ReadFile(NativeCppBlock038* pointer) => *(CPdfFile**)pointer;

	internal static unsafe CPdfFile* ReadFileAlt(NativeCppBlock038* pointer) => *(CPdfFile**)pointer;

	internal static unsafe NativeCppBlock038* ClearFile(NativeCppBlock038* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfConsoleExecEvent* ReadConsoleExecEvent(NativeCppBlock019* pointer) => *(CPdfConsoleExecEvent**)pointer;

	internal static unsafe CPdfConsoleExecEvent* ReadConsoleExecEventAlt(NativeCppBlock019* pointer) => *(CPdfConsoleExecEvent**)pointer;

	internal static unsafe NativeCppBlock019* SetConsoleExecEvent(NativeCppBlock019* pointer, CPdfConsoleExecEvent* obj)
	{
		*(long*)pointer = (long)obj;
		return pointer;
	}

	/// <summary>
	/// Each element is taken as eight bytes wide, so position 4 is base plus 32.
	/// </summary>
	internal static unsafe CPdfObjectIdentifier* ObjectIdentifierSlot(ObjectIdentifierArrayHandle* array, ulong position) => (CPdfObjectIdentifier*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe NativeCppBlock103* ElementSlot(ElementArray* array, ulong position) => (NativeCppBlock103*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe uint* ReadUintPointer(UintHandle* pointer) => *(uint**)pointer;

	/// <summary>
	/// Each of the tree variants is reinterpreted as the base tree type and goes through the same
	/// release.
	/// </summary>
	internal static unsafe void ReleaseLayoutNode(LayoutNodeTreeA* tree) => ReleaseLayoutTree((LayoutNodeTree*)tree);

	internal static unsafe void ReleaseLayoutNodeAlt(LayoutNodeTreeB* tree) => ReleaseLayoutTree((LayoutNodeTree*)tree);

	internal static unsafe void ReleaseLayoutNodeBase(LayoutNodeTree* tree) => ReleaseLayoutTree(tree);

	internal static unsafe void ReleaseLayoutNodeAlt2(LayoutNodeTreeC* tree) => ReleaseLayoutTree((LayoutNodeTree*)tree);

	/// <summary>
	/// Equal when the stored node pointers match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreTreeIteratorsEqual(HandleFz.NodeIterator* iterator, HandleFz.NodeIterator* it) => *(long*)iterator == *(long*)it;

	internal static unsafe CPdfObjectIdentifier* ObjectIdentifierSlotAlt(ObjectIdentifierArrayHandle* array, ulong position) => (CPdfObjectIdentifier*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe NativeCppBlock103* ElementSlotAlt(ElementArray* array, ulong position) => (NativeCppBlock103*)((long)(position * 8ul) + *(long*)array);

	/// <summary>
	/// Destroys the node's value first, then frees its 48 bytes only when bit 0 of flags is set.
	/// </summary>
	internal static unsafe void* DestroyLayoutNode(LayoutNodeTree.TNode* node, uint flags)
	{
		DestroyLayoutNodeValue((LayoutNodeValue*)node);
		if ((flags & 1u) != 0u)
		{
			delete((void*)node, 48ul);
		}
		return node;
	}

	internal static unsafe void FinalizeLayoutNode(LayoutNodeTree.TNode* node) => DestroyLayoutNodeValue((LayoutNodeValue*)node);

	internal static unsafe CPdfFilter* ReadFilter(NativeCppBlock040* pointer) => *(CPdfFilter**)pointer;

	/// <summary>
	/// Copies the identity into a local so its address can be taken, then compares through the
	/// native matrix type. This reads PDF.Matrix memory as CPdfMatrix, so the two layouts must
	/// agree.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsIdentityMatrix(CPdfMatrix* matrix)
	{
		PDF.Matrix identity = PDF.Matrix.Identity;
		return MatrixEquals(matrix, (CPdfMatrix*)&identity);
	}

	internal static uint PackBytesH(byte b0, byte b1, byte b2, byte b3) => (((uint)b0 << 8 | b1) << 8 | b2) << 8 | b3;

	/// <summary>
	/// Forwards with the boolean argument false; the incremental handle and color pointer pass
	/// through unchanged.
	/// </summary>
	internal static unsafe int RenderInkAnnotation(CPdfInkAnnotation* annotation, CPdfGraphics* graphics, msdraw.IncrementalIterationHandle* pIncrementalHandle, uint* pColor) => RenderInkAnnotationCore(annotation, false, graphics, pIncrementalHandle, pColor);

	internal static unsafe CPdfPageRichText* ReadPageRichText(NativeCppBlock078* pointer) => *(CPdfPageRichText**)pointer;

	internal static unsafe CPdfPageRichText* ReadPageRichTextAlt(NativeCppBlock078* pointer) => *(CPdfPageRichText**)pointer;

	internal static unsafe NativeCppBlock078* ClearPageRichText(NativeCppBlock078* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static unsafe CPdfLoadPageObserver* ReadLoadPageObserver(NativeCppBlock059* pointer) => *(CPdfLoadPageObserver**)pointer;

	internal static unsafe CPdfLoadPageObserver* ReadLoadPageObserverAlt(NativeCppBlock059* pointer) => *(CPdfLoadPageObserver**)pointer;

	internal static unsafe CPdfLoadPageObserver* ReadLoadPageObserverAlt2(NativeCppBlock059* pointer) => *(CPdfLoadPageObserver**)pointer;

	internal static unsafe NativeCppBlock059* ClearLoadPageObserver(NativeCppBlock059* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// The handle holds a WeakReference, so the page itself can still be collected; get returns
	/// null before any set.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe WeakReference<PDF.Page> GetPageReference(PageReferenceHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (WeakReference<PDF.Page>)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle in place.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe PageReferenceHandle* SetPageReference(PageReferenceHandle* slot, WeakReference<PDF.Page> t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Target = t;
		return slot;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreePageReferenceHandle(PageReferenceHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts the slot with an empty handle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe PageReferenceHandle* AllocPageReferenceHandle(PageReferenceHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	internal static unsafe CPdfBitmapImpl* ReadBitmapImpl(NativeCppBlock009* pointer) => *(CPdfBitmapImpl**)pointer;

	internal static unsafe CPdfBitmapImpl* ReadBitmapImplAlt(NativeCppBlock009* pointer) => *(CPdfBitmapImpl**)pointer;

	/// <summary>
	/// Stores obj's address, overwriting the previous pointer without releasing it.
	/// </summary>
	internal static unsafe NativeCppBlock009* SetBitmapImpl(NativeCppBlock009* pointer, CPdfBitmapImpl* obj)
	{
		*(long*)pointer = (long)obj;
		return pointer;
	}

	internal static unsafe NativeCppBlock009* ClearBitmapImpl(NativeCppBlock009* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Casts the handle target to the bitmap; a null target gives null.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PDF.Bitmap GetBitmap(BitmapHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		return (PDF.Bitmap)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle in place.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe BitmapHandle* SetBitmap(BitmapHandle* slot, PDF.Bitmap t)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Target = t;
		return slot;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeBitmapHandle(BitmapHandle* slot)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(long*)slot);
		handle.Free();
		*(long*)slot = 0L;
	}

	/// <summary>
	/// Starts the slot with an empty handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe BitmapHandle* AllocBitmapHandle(BitmapHandle* slot)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)handle;
		return slot;
	}

	/// <summary>
	/// Base plus position times 8, with no bounds check.
	/// </summary>
	internal static unsafe NativeCppBlock004* PageSlot(PageArray* array, ulong position) => (NativeCppBlock004*)((long)(position * 8ul) + *(long*)array);

	internal static unsafe CPdfPageLayoutRoot* ReadPageLayoutRoot(NativeCppBlock075* pointer) => *(CPdfPageLayoutRoot**)pointer;

	internal static unsafe NativeCppBlock075* ClearPageLayoutRoot(NativeCppBlock075* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}
}
