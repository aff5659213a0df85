/*
 * Thin glue lets native-style structures and managed .NET objects meet. Most methods treat a
 * holder structure's first 8 bytes as a pointer slot: they read it as a typed pointer, write a new
 * address into it, or zero it, and return the holder so calls can be chained. A second group keeps
 * managed objects such as HttpClient, Uri, Task, RandomNumberGenerator and X509Certificate2
 * reachable from that raw memory by storing a GCHandle's IntPtr in the slot. For those holders the
 * order is Alloc, then Set, then Get, then Free. The rest are fixed-answer environment callbacks,
 * paths under the assembly's Resources folder, and forwards that fill in default arguments for
 * other overloads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using PDF;
using tesseract;

internal partial class Module1
{
	/// <summary>
	/// Writes 0 into the holder's first 8 bytes and returns the same holder. The object that was
	/// referenced is not released here, so the caller must release it first if this slot held the
	/// only reference.
	/// </summary>
	internal unsafe static NativeCppBlock051* ResetHandle(NativeCppBlock051* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// Reads the holder's first 8 bytes as a CPdfPage address, with no null check. A holder zeroed
	/// by ResetPageHandleValue yields a null page pointer.
	/// </summary>
	internal unsafe static CPdfPage* GetPageHandle(NativeCppBlock074* holder)
	{
		return (CPdfPage*)*(long*)holder;
	}

	/// <summary>
	/// Same read as GetPageHandle. It is kept as a separate entry point but returns the identical
	/// address.
	/// </summary>
	internal unsafe static CPdfPage* ReadPageHandle(NativeCppBlock074* holder)
	{
		return (CPdfPage*)*(long*)holder;
	}

	internal unsafe static CPdfPage* PeekPageHandle(NativeCppBlock074* holder)
	{
		return (CPdfPage*)*(long*)holder;
	}

	/// <summary>
	/// Zeroes the page slot so that later reads through GetPageHandle, ReadPageHandle or
	/// PeekPageHandle return null.
	/// </summary>
	internal unsafe static NativeCppBlock074* ResetPageHandleValue(NativeCppBlock074* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// The first 8 bytes of text hold the base address of its characters, and position is added as
	/// a byte offset. For example, base 0x1000 with position 5 gives 0x1005. The position is not
	/// checked against the string's length.
	/// </summary>
	internal unsafe static sbyte* OffsetBytePointer(StringHandle* text, ulong position)
	{
		return (sbyte*)(*(long*)text + (long)position);
	}

	/// <summary>
	/// Elements are 8 bytes apart, so position 3 gives the array's base address plus 24. There is
	/// no bounds check.
	/// </summary>
	internal unsafe static NativeCppBlock004* IndexElementPointer(BlockArray* array, ulong position)
	{
		return (NativeCppBlock004*)((long)(position * 8uL) + *(long*)array);
	}

	internal unsafe static sbyte* AdvanceBytePointer(StringHandle* text, ulong position)
	{
		return (sbyte*)(*(long*)text + (long)position);
	}

	/// <summary>
	/// Because + binds tighter than &lt;&lt;, each byte is shifted in ahead of the next. For
	/// example, 0x12, 0x34, 0x56, 0x78 gives 0x1200, then 0x1234, then 0x123400, then 0x123456,
	/// then 0x12345600, and finally 0x12345678, with b0 as the most significant byte.
	/// </summary>
	internal static uint PackBigEndianUInt32A(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Returns the stored certificate store address. After ResetCertificateStore it returns null.
	/// </summary>
	internal unsafe static CertificateStore* GetCertificateStore(NativeCppBlock124* holder)
	{
		return (CertificateStore*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock124* ResetCertificateStore(NativeCppBlock124* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// The cast assumes the request can be used as a CPdfRefObjectBase at the same address, so
	/// releasing it goes through the shared reference-object path.
	/// </summary>
	internal unsafe static void ReleaseHttpRequest(CPdfHttpRequest* request)
	{
		ReleaseRefObject((CPdfRefObjectBase*)request);
	}

	internal unsafe static void InitializePsInterpreter(CPdfPSInterpreter* interpreter, CPdfParser* parser)
	{
	}

	/// <summary>
	/// This wrapper and ReleaseRefCz both reinterpret their argument as a plain RefPointer and
	/// defer to ReleaseRefPointer.
	/// </summary>
	internal unsafe static void ReleaseRefCy(RefPointerA* pointer)
	{
		ReleaseRefPointer((RefPointer*)pointer);
	}

	internal unsafe static void ReleaseRefCz(RefPointerB* pointer)
	{
		ReleaseRefPointer((RefPointer*)pointer);
	}

	internal unsafe static void ReleaseFontFace(CPdfFTFace* face)
	{
		ReleaseRefObject((CPdfRefObjectBase*)face);
	}

	/// <summary>
	/// Uses the same formula as PackBigEndianUInt32A, so any given four bytes produce the same
	/// value from every PackBigEndianUInt32 variant.
	/// </summary>
	internal static uint PackBigEndianUInt32B(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Returns -997 for any input. Neither password argument is read.
	/// </summary>
	internal unsafe static int AuthenticatePasswordNotSupported(IPdfEnvironment* environment, sbyte* password, sbyte* preparedPassword)
	{
		return -997;
	}

	/// <summary>
	/// Returns 1.0 whatever the environment holds.
	/// </summary>
	internal unsafe static double GetDefaultZoomFactor(IPdfEnvironment* environment)
	{
		return 1.0;
	}

	/// <summary>
	/// Returns a constant false. IsDocumentFlagDisabledAlt also returns false and
	/// IsDocumentFlagEnabled returns true, all without reading the environment.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsDocumentFlagDisabled(CPdfDocumentEnvironment* environment)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsDocumentFlagDisabledAlt(CPdfDocumentEnvironment* environment)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsDocumentFlagEnabled(CPdfDocumentEnvironment* environment)
	{
		return true;
	}

	internal unsafe static void OnSystemFontResolved(CPdfEnvironment* environment, CPdfSystemFontLocator* fontLocator, CPdfFontDescriptor* fontDescriptor)
	{
	}

	/// <summary>
	/// Copies only the first 8 bytes of source into target and returns target, so both iterators
	/// then refer to the same position.
	/// </summary>
	internal unsafe static std._Iterator_base12* AssignIteratorBase(std._Iterator_base12* target, std._Iterator_base12* source)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	/// <summary>
	/// This wrapper and ReleaseTreeYh cast their derived tree to the base RedBlackTree before
	/// calling ReleaseTree.
	/// </summary>
	internal unsafe static void ReleaseTreeGh(DerivedTreeA* tree)
	{
		ReleaseTree((RedBlackTree*)tree);
	}

	internal unsafe static void ReleaseTreeYh(DerivedTreeB* tree)
	{
		ReleaseTree((RedBlackTree*)tree);
	}

	/// <summary>
	/// Takes the directory of the executing assembly and appends a trailing "\Resources\" so
	/// callers can concatenate names directly. For example, an assembly in C:\App gives
	/// C:\App\Resources\.
	/// </summary>
	internal static string GetResourcesDirectory()
	{
		string location = Assembly.GetExecutingAssembly().Location;
		location = Path.GetDirectoryName(location);
		return location + "\\Resources\\";
	}

	/// <summary>
	/// Builds the CMap folder under the Resources directory, for example C:\App\Resources\CMap\.
	/// </summary>
	internal static string GetCMapDirectory()
	{
		string folder = "CMap\\";
		return GetResourcesDirectory() + folder;
	}

	/// <summary>
	/// Reads name as a null-terminated byte string and appends it to the CMap folder. For example,
	/// "Identity-H" gives C:\App\Resources\CMap\Identity-H. The environment argument is not used.
	/// </summary>
	internal unsafe static string GetCMapFilePath(CPdfEnvironment* environment, sbyte* name)
	{
		string folder = "CMap\\";
		return string.Concat(GetResourcesDirectory() + folder, new string(name));
	}

	/// <summary>
	/// Ignores the environment and returns OpenFileFromPath's status unchanged. Any file it opens
	/// is written through result.
	/// </summary>
	internal unsafe static int OpenDocumentFile(CPdfEnvironment* environment, PathString* path, int mode, CPdfFile** result)
	{
		return OpenFileFromPath(path, mode, result);
	}

	/// <summary>
	/// Blocks the calling thread. A value of 0 gives up the rest of the time slice, and a negative
	/// value other than -1 makes Thread.Sleep throw ArgumentOutOfRangeException.
	/// </summary>
	internal unsafe static void SleepForMilliseconds(CPdfEnvironment* environment, int milliseconds)
	{
		Thread.Sleep(milliseconds);
	}

	internal unsafe static CPdfSystemIcons* ResetSystemIcons(CPdfSystemIcons* icons)
	{
		*(long*)icons = 0L;
		return icons;
	}

	/// <summary>
	/// On success, writes the new lock's address into result and returns 0. If CreateLock returns
	/// null, it returns -1000 and leaves result untouched, so callers must check the code before
	/// reading result.
	/// </summary>
	internal unsafe static int CreateSyncLock(CPdfEnvironment* environment, IPdfSyncLock** result)
	{
		CPdfLock* syncLock = CreateLock();
		if (syncLock == null)
		{
			return -1000;
		}
		*(long*)result = (long)syncLock;
		return 0;
	}

	/// <summary>
	/// Both values are read through int pointers and then converted to uint, so the comparison is
	/// unsigned. For example, 0xFFFFFFFF against 1 returns 1, not -1.
	/// </summary>
	internal unsafe static int CompareUInt32Values(uint* left, uint* right)
	{
		uint leftValue = (uint)(*(int*)left);
		uint rightValue = (uint)(*(int*)right);
		if (leftValue < rightValue)
		{
			return -1;
		}
		return (leftValue > rightValue) ? 1 : 0;
	}

	/// <summary>
	/// This getter and PeekDocumentEnvironment read the same slot. SetDocumentEnvironment
	/// overwrites it without releasing any earlier value.
	/// </summary>
	internal unsafe static CPdfDocumentEnvironmentImpl* GetDocumentEnvironmentImpl(NativeCppBlock031* holder)
	{
		return (CPdfDocumentEnvironmentImpl*)*(long*)holder;
	}

	internal unsafe static CPdfDocumentEnvironmentImpl* PeekDocumentEnvironment(NativeCppBlock031* holder)
	{
		return (CPdfDocumentEnvironmentImpl*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock031* SetDocumentEnvironment(NativeCppBlock031* holder, CPdfDocumentEnvironmentImpl* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	/// <summary>
	/// Returns the task handle address that SetTaskHandle stored.
	/// </summary>
	internal unsafe static CPdfTaskHandle* GetTaskHandle(NativeCppBlock109* holder)
	{
		return (CPdfTaskHandle*)*(long*)holder;
	}

	internal unsafe static CPdfTaskHandle* PeekTaskHandle(NativeCppBlock109* holder)
	{
		return (CPdfTaskHandle*)*(long*)holder;
	}

	/// <summary>
	/// Overwrites the slot with the new task handle. Any earlier handle is not released here.
	/// </summary>
	internal unsafe static NativeCppBlock109* SetTaskHandle(NativeCppBlock109* holder, CPdfTaskHandle* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	/// <summary>
	/// The first 8 bytes of the holder hold a request address, which SetRequestHandle writes.
	/// </summary>
	internal unsafe static HttpSupport.Detail.Request* GetRequestHandle(RequestHolder* holder)
	{
		return (HttpSupport.Detail.Request*)*(long*)holder;
	}

	internal unsafe static HttpSupport.Detail.Request* PeekRequestHandle(RequestHolder* holder)
	{
		return (HttpSupport.Detail.Request*)*(long*)holder;
	}

	internal unsafe static RequestHolder* SetRequestHandle(RequestHolder* holder, HttpSupport.Detail.Request* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	/// <summary>
	/// The slot holds the IntPtr of a GCHandle, and the handle's Target is cast back to
	/// HttpRequestMessage. The slot must hold a live handle: a zeroed slot makes the conversion
	/// throw InvalidOperationException.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static HttpRequestMessage GetHttpRequestMessage(HttpRequestMessageHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (HttpRequestMessage)gcHandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static HttpRequestMessage PeekHttpRequestMessage(HttpRequestMessageHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (HttpRequestMessage)gcHandle.Target;
	}

	/// <summary>
	/// Frees the GCHandle so the message can be collected, then zeroes the slot. A second Free on
	/// the same holder therefore throws InvalidOperationException instead of freeing a stale
	/// handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeHttpRequestHandle(HttpRequestMessageHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Allocates a normal GCHandle, which keeps message alive until FreeHttpRequestHandle runs. Any
	/// handle already in the slot is overwritten without being freed, so free it before
	/// reallocating.
	/// </summary>
	internal unsafe static HttpRequestMessageHolder* AllocHttpRequestHandle(HttpRequestMessageHolder* holder, HttpRequestMessage message)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(message);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// Returns the recognizer address that SetTextRecognizer stored, or null after
	/// ResetTextRecognizer.
	/// </summary>
	internal unsafe static CPdfTextRecognizerImpl* GetTextRecognizer(NativeCppBlock113* holder)
	{
		return (CPdfTextRecognizerImpl*)*(long*)holder;
	}

	internal unsafe static CPdfTextRecognizerImpl* PeekTextRecognizer(NativeCppBlock113* holder)
	{
		return (CPdfTextRecognizerImpl*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock113* ResetTextRecognizer(NativeCppBlock113* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// Returns the XFA event handler address. After ResetXfaEventHandler it is null.
	/// </summary>
	internal unsafe static CEventHandlerXfaPlugin* GetXfaEventHandler(NativeCppBlock001* holder)
	{
		return (CEventHandlerXfaPlugin*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock001* ResetXfaEventHandler(NativeCppBlock001* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal unsafe static CEventHandlerJSPlugin* GetJSEventHandler(PluginHandle* holder)
	{
		return (CEventHandlerJSPlugin*)*(long*)holder;
	}

	/// <summary>
	/// Reads the event handler address. ResetEventHandler zeroes the same slot.
	/// </summary>
	internal unsafe static CEventHandler* GetEventHandler(EventHandlerHandle* holder)
	{
		return (CEventHandler*)*(long*)holder;
	}

	internal unsafe static EventHandlerHandle* ResetEventHandler(EventHandlerHandle* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// Returns the Uri held by the GCHandle in the slot. It is null between AllocUriHandle and the
	/// first SetUri.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static Uri GetUri(UriHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (Uri)gcHandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static Uri PeekUri(UriHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (Uri)gcHandle.Target;
	}

	/// <summary>
	/// Replaces the target of the existing handle in place, so the slot value itself stays the
	/// same. AllocUriHandle must have run first.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static UriHolder* SetUri(UriHolder* holder, Uri uri)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Target = uri;
		return holder;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot. Any later Get, Set or Free on this holder throws until
	/// AllocUriHandle runs again.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeUriHandle(UriHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Creates a handle with no target, so the holder is valid but empty until SetUri supplies a
	/// Uri.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static UriHolder* AllocUriHandle(UriHolder* holder)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// Casts the handle's target to ValueType, which boxes any struct stored there. A target that
	/// is not a boxed value type makes the cast throw.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static ValueType GetValueTypeObject(ValueTypeHandle* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (ValueType)gcHandle.Target;
	}

	/// <summary>
	/// Stores task as the target of the handle AllocTaskHandle created, keeping it reachable from
	/// native memory until FreeTaskHandle runs.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static TaskHolder* SetTaskObject(TaskHolder* holder, Task task)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Target = task;
		return holder;
	}

	/// <summary>
	/// Releases the task handle and zeroes the slot, so the Task can be collected once nothing else
	/// references it.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeTaskHandle(TaskHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Starts with an empty handle. SetTaskObject must run before the slot holds a task.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static TaskHolder* AllocTaskHandle(TaskHolder* holder)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// Returns the generator stored by SetRandomNumberGenerator, or null if none has been set since
	/// AllocRngHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static RandomNumberGenerator GetRandomNumberGenerator(RandomNumberGeneratorHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (RandomNumberGenerator)gcHandle.Target;
	}

	/// <summary>
	/// Swaps the handle's target in place. The previous generator is not disposed here.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static RandomNumberGeneratorHolder* SetRandomNumberGenerator(RandomNumberGeneratorHolder* holder, RandomNumberGenerator generator)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Target = generator;
		return holder;
	}

	/// <summary>
	/// Frees the handle only. The RandomNumberGenerator it pointed to is not disposed by this call.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeRngHandle(RandomNumberGeneratorHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Same empty-handle pattern as AllocUriHandle: the slot is valid but has no target until
	/// SetRandomNumberGenerator.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static RandomNumberGeneratorHolder* AllocRngHandle(RandomNumberGeneratorHolder* holder)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// This getter and PeekHttpClient cast the handle's target to HttpClient. Both need a slot
	/// filled by AllocHttpClientHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static HttpClient GetHttpClient(HttpClientHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (HttpClient)gcHandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static HttpClient PeekHttpClient(HttpClientHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (HttpClient)gcHandle.Target;
	}

	/// <summary>
	/// Replaces the client in place. The earlier client is neither disposed nor freed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static HttpClientHolder* SetHttpClient(HttpClientHolder* holder, HttpClient client)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Target = client;
		return holder;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot. The HttpClient object itself is not disposed here.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeHttpClientHandle(HttpClientHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Unlike the Uri, Task and RNG holders, this allocates the handle with the client as its
	/// target, so no Set call is needed before GetHttpClient.
	/// </summary>
	internal unsafe static HttpClientHolder* AllocHttpClientHandle(HttpClientHolder* holder, HttpClient client)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(client);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// Casts the handle's target to PDF.Environment. It is null until the target is set after
	/// AllocEnvironmentHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static PDF.Environment GetEnvironmentObject(EnvironmentHandle* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (PDF.Environment)gcHandle.Target;
	}

	/// <summary>
	/// Creates an empty handle for the environment object in the same way as AllocUriHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static EnvironmentHandle* AllocEnvironmentHandle(EnvironmentHandle* holder)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// Returns the CPdfFile address stored in the holder's first 8 bytes.
	/// </summary>
	internal unsafe static CPdfFile* GetPdfFile(NativeCppBlock038* holder)
	{
		return (CPdfFile*)*(long*)holder;
	}

	internal unsafe static void ReleaseTreeHt(RedBlackTree* tree)
	{
		ReleaseTree(tree);
	}

	internal unsafe static void ReleaseRefGs(RefPointer* pointer)
	{
		ReleaseRefPointer(pointer);
	}

	/// <summary>
	/// Returns true only when CompareCaseSensitive reports 0. Any other result, positive or
	/// negative, gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsCaseSensitiveEqual(TextHandle* text, TextHandle* other)
	{
		return (byte)((CompareCaseSensitive(text, other) == 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Stores the address of value in the slot. ResetQbObject later zeroes it.
	/// </summary>
	internal unsafe static NativeCppBlock093* SetQbObject(NativeCppBlock093* holder, QkHandle* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	/// <summary>
	/// The iterator's first 8 bytes are a node address, reinterpreted here as a TreeNodeEntry.
	/// </summary>
	internal unsafe static TreeNodeEntry* GetTreeNodeTarget(RedBlackTree.Iterator* iterator)
	{
		return (TreeNodeEntry*)*(long*)iterator;
	}

	/// <summary>
	/// Two iterators are equal exactly when they hold the same node address. Nothing else is
	/// compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AreTreeIteratorsEqual(RedBlackTree.Iterator* iterator, RedBlackTree.Iterator* other)
	{
		return ((*(long*)iterator == *(long*)other) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Zeroes the iterator's node address. The tree argument is not read.
	/// </summary>
	internal unsafe static RedBlackTree.Iterator* ResetTreeIterator(RedBlackTree* tree, RedBlackTree.Iterator* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	/// <summary>
	/// Returns target unchanged. No bytes are copied from source; AssignFromAaq behaves the same
	/// way.
	/// </summary>
	[SpecialName]
	internal unsafe static std.EmptyBaseA* AssignFromAar(std.EmptyBaseA* target, std.EmptyBaseA* source)
	{
		return target;
	}

	[SpecialName]
	internal unsafe static std.EmptyBaseB* AssignFromAaq(std.EmptyBaseB* target, std.EmptyBaseB* source)
	{
		return target;
	}

	/// <summary>
	/// Points the iterator at node by storing its address. The tree argument is not read or checked
	/// against the node.
	/// </summary>
	internal unsafe static RedBlackTree.Iterator* SetTreeIteratorNode(RedBlackTree.Iterator* iterator, RedBlackTree* tree, RedBlackTree.TNode* node)
	{
		*(long*)iterator = (long)node;
		return iterator;
	}

	internal unsafe static NativeCppBlock093* ResetQbObject(NativeCppBlock093* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal static uint PackBigEndianUInt32C(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Forwards to the full InitTesseract overload with OEM_DEFAULT and null, 0 or false for every
	/// remaining option.
	/// </summary>
	internal unsafe static int InitTesseractDefault(TessBaseAPI* api, sbyte* dataPath, sbyte* language)
	{
		return InitTesseract(api, dataPath, language, OcrEngineMode.OEM_DEFAULT, null, 0, null, null, false);
	}

	/// <summary>
	/// Doubles both bitmap dimensions in place. For example, 600 by 800 becomes 1200 by 1600. The
	/// page size, recognizer and pixel format are not read.
	/// </summary>
	internal unsafe static void ScaleBitmapDimensionsByTwo(CPdfTextRecognizerImpl* recognizer, double pageWidth, double pageHeight, ulong* bitmapWidth, ulong* bitmapHeight, TPdfPixelFormat* format)
	{
		*(long*)bitmapWidth = *(long*)bitmapWidth * 2;
		*(long*)bitmapHeight = *(long*)bitmapHeight * 2;
	}

	/// <summary>
	/// Reinterprets the result iterator as an LTRResultIterator so its destructor runs.
	/// </summary>
	internal unsafe static void DestroyLtrResultIterator(ResultIterator* iterator)
	{
		DestructLtrResultIterator((LTRResultIterator*)iterator);
	}

	internal unsafe static NativeCppBlock113* SetTextRecognizer(NativeCppBlock113* holder, CPdfTextRecognizerImpl* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	/// <summary>
	/// Rectangles are 32 bytes apart, so position 2 gives the base address plus 64. PeekRectAtIndex
	/// computes the same address.
	/// </summary>
	internal unsafe static CPdfRect* GetRectAtIndex(RectArray* array, ulong position)
	{
		return (CPdfRect*)((long)(position * 32uL) + *(long*)array);
	}

	internal unsafe static CPdfRect* PeekRectAtIndex(RectArray* array, ulong position)
	{
		return (CPdfRect*)((long)(position * 32uL) + *(long*)array);
	}

	internal static uint PackBigEndianUInt32D(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// These temp-environment callbacks, through GetTempEventHandlerNotSupported, return
	/// ErrorCode.NotSupported without reading or writing their arguments.
	/// </summary>
	internal unsafe static int ReadTempStringNotSupported(CPdfTempEnvironment* environment, CPdfStringBuffer* result)
	{
		return (int)ErrorCode.NotSupported;
	}

	internal unsafe static int WriteTempStringNotSupported(CPdfTempEnvironment* environment, CPdfStringBuffer* value)
	{
		return (int)ErrorCode.NotSupported;
	}

	internal unsafe static int OpenTempRequestNotSupported(CPdfTempEnvironment* environment, PathString* url, sbyte* method, CPdfHttpRequest** result)
	{
		return (int)ErrorCode.NotSupported;
	}

	internal unsafe static int CreateTempTaskNotSupported(CPdfTempEnvironment* environment, IPdfAsyncTaskInternal* task, IPdfRefObject** taskHandle)
	{
		return (int)ErrorCode.NotSupported;
	}

	/// <summary>
	/// Always reports the temp environment as ready.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsTempEnvironmentReady(CPdfTempEnvironment* environment)
	{
		return true;
	}

	internal unsafe static int GetTempEventHandlerNotSupported(CPdfTempEnvironment* environment, CPdfDocument* document, CPdfEventHandlerBase** result)
	{
		return (int)ErrorCode.NotSupported;
	}

	/// <summary>
	/// Returns the constant 268435456 (2 to the 28th) whatever the caller.
	/// </summary>
	internal static ulong GetMaxTempBufferSize()
	{
		return 268435456uL;
	}

	/// <summary>
	/// Reads the same slot as GetDocumentEnvironmentImpl and PeekDocumentEnvironment.
	/// ResetDocumentEnvironment zeroes it.
	/// </summary>
	internal unsafe static CPdfDocumentEnvironmentImpl* ReadDocumentEnvironment(NativeCppBlock031* holder)
	{
		return (CPdfDocumentEnvironmentImpl*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock031* ResetDocumentEnvironment(NativeCppBlock031* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal unsafe static CPdfEventHandlerBase* GetEventHandlerBase(NativeCppBlock036* holder)
	{
		return (CPdfEventHandlerBase*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock036* ResetEventHandlerBase(NativeCppBlock036* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// This getter and PeekTempEnvironment return the address stored by SetTempEnvironment.
	/// </summary>
	internal unsafe static CPdfTempEnvironment* GetTempEnvironment(NativeCppBlock110* holder)
	{
		return (CPdfTempEnvironment*)*(long*)holder;
	}

	internal unsafe static CPdfTempEnvironment* PeekTempEnvironment(NativeCppBlock110* holder)
	{
		return (CPdfTempEnvironment*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock110* SetTempEnvironment(NativeCppBlock110* holder, CPdfTempEnvironment* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	/// <summary>
	/// Returns the document environment address from this holder, which is a separate slot from the
	/// CPdfDocumentEnvironmentImpl holder.
	/// </summary>
	internal unsafe static CPdfDocumentEnvironment* GetDocumentEnvironment(NativeCppBlock030* holder)
	{
		return (CPdfDocumentEnvironment*)*(long*)holder;
	}

	internal unsafe static CPdfDocumentEnvironment* PeekDocumentEnvironmentRaw(NativeCppBlock030* holder)
	{
		return (CPdfDocumentEnvironment*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock030* ResetDocumentEnvironmentHandle(NativeCppBlock030* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal static uint PackBigEndianUInt32E(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	internal unsafe static ObjectHandleAlt* GetLdObject(NativeCppBlock023* holder)
	{
		return (ObjectHandleAlt*)*(long*)holder;
	}

	internal static uint PackBigEndianUInt32F(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Like the six forwards that follow, it calls the four-argument overload with null as the
	/// third argument and returns its status.
	/// </summary>
	internal unsafe static int GetRichTextLength(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextLength(style, unit, null, result);
	}

	internal unsafe static int GetRichTextSpacing(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextSpacing(style, unit, null, result);
	}

	internal unsafe static int GetRichTextIndent(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextIndent(style, unit, null, result);
	}

	internal unsafe static int GetRichTextOffset(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextOffset(style, unit, null, result);
	}

	internal unsafe static int GetRichTextWidth(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextWidth(style, unit, null, result);
	}

	internal unsafe static int GetRichTextHeight(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextHeight(style, unit, null, result);
	}

	internal unsafe static int GetRichTextBaseline(CPdfRichTextStyle* style, CPdfRichTextStyle.Unit unit, double* result)
	{
		return GetRichTextBaseline(style, unit, null, result);
	}

	/// <summary>
	/// Runs the style's destructor first. It frees the 256-byte block only when bit 0 of flags is
	/// set, and returns the same address either way, so after a freeing call the result must not be
	/// dereferenced.
	/// </summary>
	internal unsafe static void* DestroyRichTextStyle(CPdfRichTextStyle* style, uint flags)
	{
		DestructRichTextStyle(style);
		if ((flags & 1) != 0)
		{
			delete(style, 256uL);
		}
		return style;
	}

	internal static uint PackBigEndianUInt32G(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Reads the standard security handler address. ResetStandardSecurityHandler clears the slot.
	/// </summary>
	internal unsafe static CPdfStandardSecurityHandler* GetStandardSecurityHandler(NativeCppBlock106* holder)
	{
		return (CPdfStandardSecurityHandler*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock106* ResetStandardSecurityHandler(NativeCppBlock106* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// This getter and PeekSecurityHandler read the same slot, and ResetSecurityHandler zeroes it.
	/// </summary>
	internal unsafe static CPdfSecurityHandler* GetSecurityHandler(NativeCppBlock101* holder)
	{
		return (CPdfSecurityHandler*)*(long*)holder;
	}

	internal unsafe static CPdfSecurityHandler* PeekSecurityHandler(NativeCppBlock101* holder)
	{
		return (CPdfSecurityHandler*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock101* ResetSecurityHandler(NativeCppBlock101* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal static uint PackBigEndianUInt32H(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Returns true only when FindIdentity returns 0. Both optional outputs are passed as null.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIdentityStored(CPdfRemoteIdentityStore* store, CPdfRemoteIdentity* identity)
	{
		return (byte)((FindIdentity(store, identity, null, null) == 0) ? 1u : 0u) != 0;
	}

	/// <summary>
	/// Forwards to the four-argument overload with true as the third argument.
	/// </summary>
	internal unsafe static int OpenCachedDocument(PDF.Environment environment, char* cacheDirectory, CPdfDocumentEnvironmentImpl** result)
	{
		return OpenCachedDocument(environment, cacheDirectory, true, result);
	}

	/// <summary>
	/// Returns ErrorCode.NotSupported and leaves signedHash unwritten.
	/// </summary>
	internal unsafe static int SignDocumentNotSupported(CPdfPrivateKeyImpl* privateKey, ByteBuffer* data, CPdfSignatureCapabilities.TDigestAlgorithm digestAlgorithm, CPdfHash* signedHash, IPdfCancellationSignal* cancellationSignal)
	{
		return (int)ErrorCode.NotSupported;
	}

	internal unsafe static CPdfRemoteIdentityStore* GetRemoteIdentityStore(NativeCppBlock099* holder)
	{
		return (CPdfRemoteIdentityStore*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock099* ResetRemoteIdentityStore(NativeCppBlock099* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// This getter, PeekPrivateKeyImpl and ReadPrivateKeyImpl return the same stored address.
	/// </summary>
	internal unsafe static CPdfPrivateKeyImpl* GetPrivateKeyImpl(NativeCppBlock082* holder)
	{
		return (CPdfPrivateKeyImpl*)*(long*)holder;
	}

	internal unsafe static CPdfPrivateKeyImpl* PeekPrivateKeyImpl(NativeCppBlock082* holder)
	{
		return (CPdfPrivateKeyImpl*)*(long*)holder;
	}

	internal unsafe static CPdfPrivateKeyImpl* ReadPrivateKeyImpl(NativeCppBlock082* holder)
	{
		return (CPdfPrivateKeyImpl*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock082* SetPrivateKeyImpl(NativeCppBlock082* holder, CPdfPrivateKeyImpl* value)
	{
		*(long*)holder = (long)value;
		return holder;
	}

	internal unsafe static NativeCppBlock082* ResetPrivateKeyImpl(NativeCppBlock082* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// Returns the certificate held by the GCHandle in the slot. It is null until
	/// SetX509Certificate2 runs after AllocX509Handle.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static X509Certificate2 GetX509Certificate2(X509CertificateHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		return (X509Certificate2)gcHandle.Target;
	}

	/// <summary>
	/// Sets the handle's target in place. The earlier certificate is not disposed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static X509CertificateHolder* SetX509Certificate2(X509CertificateHolder* holder, X509Certificate2 certificate)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Target = certificate;
		return holder;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot. The certificate object is not disposed by this call.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeX509Handle(X509CertificateHolder* holder)
	{
		IntPtr value = new IntPtr(*(long*)holder);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(long*)holder = 0L;
	}

	/// <summary>
	/// Empty-handle allocation in the same Alloc, Set, Get, Free order as the other managed
	/// holders.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static X509CertificateHolder* AllocX509Handle(X509CertificateHolder* holder)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(long*)holder = (long)value.ToPointer();
		return holder;
	}

	/// <summary>
	/// This getter and the key-usage and basic-constraints getters below read their holder's first
	/// 8 bytes, and each Reset zeroes them.
	/// </summary>
	internal unsafe static CPdfCertXKeyUsage* GetCertXKeyUsage(NativeCppBlock014* holder)
	{
		return (CPdfCertXKeyUsage*)*(long*)holder;
	}

	internal unsafe static CPdfCertXKeyUsage* PeekCertXKeyUsage(NativeCppBlock014* holder)
	{
		return (CPdfCertXKeyUsage*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock014* ResetCertXKeyUsage(NativeCppBlock014* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal unsafe static CPdfCertKeyUsage* GetCertKeyUsage(NativeCppBlock013* holder)
	{
		return (CPdfCertKeyUsage*)*(long*)holder;
	}

	internal unsafe static CPdfCertKeyUsage* PeekCertKeyUsage(NativeCppBlock013* holder)
	{
		return (CPdfCertKeyUsage*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock013* ResetCertKeyUsage(NativeCppBlock013* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal unsafe static CPdfCertBasicConstraints* GetCertBasicConstraints(NativeCppBlock012* holder)
	{
		return (CPdfCertBasicConstraints*)*(long*)holder;
	}

	internal unsafe static CPdfCertBasicConstraints* PeekCertBasicConstraints(NativeCppBlock012* holder)
	{
		return (CPdfCertBasicConstraints*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock012* ResetCertBasicConstraints(NativeCppBlock012* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	/// <summary>
	/// Entries are 8 bytes apart, so position 4 gives the base address plus 32. PeekCertPointerAt
	/// computes the same address.
	/// </summary>
	internal unsafe static NativeCppBlock081* GetCertPointerAt(PrivateKeyArray* array, ulong position)
	{
		return (NativeCppBlock081*)((long)(position * 8uL) + *(long*)array);
	}

	internal unsafe static CPdfPrivateKey* GetPrivateKey(NativeCppBlock081* holder)
	{
		return (CPdfPrivateKey*)*(long*)holder;
	}

	/// <summary>
	/// Same 8-byte stride as GetCertPointerAt, applied to the remote identity array.
	/// </summary>
	internal unsafe static NativeCppBlock098* GetRemoteIdentityAt(RemoteIdentityArray* array, ulong position)
	{
		return (NativeCppBlock098*)((long)(position * 8uL) + *(long*)array);
	}

	internal unsafe static CPdfRemoteIdentity* GetRemoteIdentity(NativeCppBlock098* holder)
	{
		return (CPdfRemoteIdentity*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock098* ResetRemoteIdentity(NativeCppBlock098* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal unsafe static CPdfCertificate* GetCertificate(NativeCppBlock015* holder)
	{
		return (CPdfCertificate*)*(long*)holder;
	}

	internal unsafe static CPdfCertificate* PeekCertificate(NativeCppBlock015* holder)
	{
		return (CPdfCertificate*)*(long*)holder;
	}

	internal unsafe static NativeCppBlock015* ResetCertificate(NativeCppBlock015* holder)
	{
		*(long*)holder = 0L;
		return holder;
	}

	internal unsafe static CPdfSignatureValue* GetSignatureValue(NativeCppBlock104* holder)
	{
		return (CPdfSignatureValue*)*(long*)holder;
	}

	internal unsafe static CPdfCertificateImpl* GetCertificateImpl(NativeCppBlock016* holder)
	{
		return (CPdfCertificateImpl*)*(long*)holder;
	}

	/// <summary>
	/// Adds position to the buffer's base address with no length check. For example, base 0x2000
	/// with position 16 gives 0x2010.
	/// </summary>
	internal unsafe static byte* GetByteAt(ByteBuffer* buffer, ulong position)
	{
		return (byte*)(*(long*)buffer + (long)position);
	}

	/// <summary>
	/// Returns the buffer's base address, the same value GetByteAt gives for position 0.
	/// </summary>
	internal unsafe static byte* GetBytePointer(ByteBuffer* buffer)
	{
		return (byte*)*(long*)buffer;
	}

	internal unsafe static byte* PeekBytePointer(ByteBuffer* buffer)
	{
		return (byte*)*(long*)buffer;
	}

	internal unsafe static NativeCppBlock081* PeekCertPointerAt(PrivateKeyArray* array, ulong position)
	{
		return (NativeCppBlock081*)((long)(position * 8uL) + *(long*)array);
	}

	internal unsafe static NativeCppBlock098* PeekRemoteIdentityAt(RemoteIdentityArray* array, ulong position)
	{
		return (NativeCppBlock098*)((long)(position * 8uL) + *(long*)array);
	}

	internal unsafe static byte* GetByteAtOffset(ByteBuffer* buffer, ulong position)
	{
		return (byte*)(*(long*)buffer + (long)position);
	}

	internal static uint PackBigEndianUInt32I(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	internal static uint PackBigEndianUInt32J(byte b0, byte b1, byte b2, byte b3)
	{
		return ((((uint)b0 << 8) + b1 << 8) + b2 << 8) + b3;
	}

	/// <summary>
	/// Forwards to the five-argument overload with false as the fourth argument.
	/// </summary>
	internal unsafe static int OpenDocumentFromOffset(CPdfDocumentEnvironment* environment, PathString* path, ulong endOffset, CPdfDocument** result)
	{
		return OpenDocumentFromOffset(environment, path, endOffset, false, result);
	}

	/// <summary>
	/// Returns ErrorCode.NotSupported. The data and length are not read.
	/// </summary>
	internal unsafe static int SetPageLayoutNotSupported(CPdfReadOnlyPageLayoutHost* host, sbyte* data, ulong length)
	{
		return (int)ErrorCode.NotSupported;
	}

	internal unsafe static void ReleasePageLayoutHost(CPdfReadOnlyPageLayoutHost* host)
	{
	}
}
