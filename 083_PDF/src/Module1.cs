internal partial class Module1
{
    /// <summary>
    /// Hands the raw exception_ptr address to __ExceptionPtrDestroy without reading it, so any null
    /// check is up to that routine.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* this_)
    {
        __ExceptionPtrDestroy((void*) this_);
    }
    /// <summary>
    /// Thin wrapper over Math.Sqrt: a negative input yields NaN rather than throwing, and positive
    /// infinity stays infinity, so callers get IEEE results straight through.
    /// </summary>
    internal static unsafe double PdfSqrt(double v)
    {
        return System.Math.Sqrt(v);
    }
    /// <summary>
    /// The destination kind is taken from the first 4 bytes of the native CPdfDestination and cast
    /// to TType with no range check, so an out-of-range integer comes back as an undefined enum
    /// value.
    /// </summary>
    internal static unsafe CPdfDestination.TType ReadDestinationType(CPdfDestination* this_)
    {
        return (CPdfDestination.TType) (*((int*) this_));
    }
    /// <summary>
    /// Reinterprets the rectangle's start address as a point, so the returned point aliases the
    /// first two coordinates of the rectangle; writes through it change the rectangle itself.
    /// </summary>
    internal static unsafe CPdfPoint* RectAsPoint(CPdfRect* this_)
    {
        return (CPdfPoint*) this_;
    }
    /// <summary>
    /// Reads the first double stored in the rectangle, the same field that RectAsPoint exposes as
    /// the point's first coordinate.
    /// </summary>
    internal static unsafe double ReadRectDouble(CPdfRect* this_)
    {
        return *((double*) this_);
    }
    /// <summary>
    /// Packs four bytes big-endian into one uint, b0 in the top byte: b0=0x12, b1=0x34, b2=0x56,
    /// b3=0x78 gives 0x12345678. Each shift moves the value up by 8 bits before the next byte is
    /// ORed into the low byte.
    /// </summary>
    internal static uint PackBytesAlpha(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Returns false for every color space without reading this_, so callers always take the
    /// non-empty path.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsColorSpaceEmpty(CPdfColorSpace* this_)
    {
        return false;
    }
    /// <summary>
    /// Answers every pattern request with the NotSupported error code cast to int, whatever pattern
    /// is passed.
    /// </summary>
    internal static unsafe int GetColorSpacePatternError(CPdfColorSpace* this_, CPdfPattern* pattern)
    {
        return (int)PDF.ErrorCode.NotSupported;
    }
    /// <summary>
    /// DeviceGray always reports a single color component.
    /// </summary>
    internal static unsafe ulong GetGrayComponentCount(CPdfDeviceGray* this_)
    {
        return 1;
    }
    /// <summary>
    /// Returns false for every component index, without reading this_ or component.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsGrayComponentValid(CPdfDeviceGray* this_, uint component)
    {
        return false;
    }
    /// <summary>
    /// Writes the fixed range 0..255 into both out pointers and returns 0, ignoring the component
    /// index and bits per component; both pointers must be writable because they are stored without
    /// a null check.
    /// </summary>
    internal static unsafe int GetGrayComponentRange(CPdfDeviceGray* this_, uint component, uint bpc, int* min, int* max)
    {
        *min = 0;
        *max = 255;
        return 0;
    }
    /// <summary>
    /// DeviceRGB always reports three color components, matching the three-slot layout the RGB
    /// range query assumes.
    /// </summary>
    internal static unsafe ulong GetRgbComponentCount(CPdfDeviceRGB* this_)
    {
        return 3;
    }
    /// <summary>
    /// Like the gray version, returns false for any component index.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsRgbComponentValid(CPdfDeviceRGB* this_, uint component)
    {
        return false;
    }
    /// <summary>
    /// Same fixed 0..255 range and 0 return as the gray variant; component and bpc do not change
    /// the result.
    /// </summary>
    internal static unsafe int GetRgbComponentRange(CPdfDeviceRGB* this_, uint component, uint bpc, int* min, int* max)
    {
        *min = 0;
        *max = 255;
        return 0;
    }
    /// <summary>
    /// Stores the quality as given into the first int of the options block; no clamping or
    /// validation happens here, so any range rule must be enforced by whoever reads it.
    /// </summary>
    internal static unsafe void SetJpegQuality(CPdfCompressionOptions* this_, int jpegQuality)
    {
        *((int*) this_) = jpegQuality;
    }
    /// <summary>
    /// Returns whichever pointer refers to the larger value. On a tie, or when either value is NaN
    /// (every comparison with NaN is false), the second pointer `to` is returned: *t=2.0, *to=2.0
    /// returns to.
    /// </summary>
    internal static unsafe double* MaxDoublePointer(double* t, double* to)
    {
        double* result;
        if (*t > *to)
            result = t;
        else
            result = to;
        return result;
    }
    /// <summary>
    /// Returns the pointer to the smaller value; ties and NaN fall to `to`, because `&lt;` is false
    /// in both cases, e.g. *t=1.0, *to=1.0 returns to.
    /// </summary>
    internal static unsafe double* MinDoublePointer(double* t, double* to)
    {
        double* result;
        if (*t < *to)
            result = t;
        else
            result = to;
        return result;
    }
    /// <summary>
    /// These blocks hold a single 8-byte native pointer at offset 0; reading it does not transfer
    /// ownership, so the block still refers to the action afterwards.
    /// </summary>
    internal static unsafe CPdfAction* ReadActionHandle(NativeCppBlock002* this_)
    {
        return (CPdfAction*) (*((long*) this_));
    }
    /// <summary>
    /// Zeroes the stored pointer without releasing the object it pointed to, then returns the block
    /// for chaining.
    /// </summary>
    internal static unsafe NativeCppBlock002* ClearActionHandle(NativeCppBlock002* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Same 8-byte slot read as ReadFileSpecHandleAlt and ReadFileSpecHandleThird; all three return
    /// the identical pointer.
    /// </summary>
    internal static unsafe CPdfFileSpecification* ReadFileSpecHandle(NativeCppBlock039* this_)
    {
        return (CPdfFileSpecification*) (*((long*) this_));
    }
    internal static unsafe CPdfFileSpecification* ReadFileSpecHandleAlt(NativeCppBlock039* this_)
    {
        return (CPdfFileSpecification*) (*((long*) this_));
    }
    /// <summary>
    /// Returns the char pointer stored at the start of the handle; the string's length and
    /// terminator are whatever the native side stored.
    /// </summary>
    internal static unsafe sbyte* ReadStringHandle(StringHandle* this_)
    {
        return (sbyte*) (*((long*) this_));
    }
    /// <summary>
    /// Delegates to CompareCaseSensitive, so the sign convention and case rules are those of that
    /// routine.
    /// </summary>
    internal static unsafe int CompareTextCaseSensitive(TextHandle* this_, TextHandle* text)
    {
        return CompareCaseSensitive(this_, text);
    }
    /// <summary>
    /// Minimum by value with ties going to `to`: because the test is `&gt;=`, *t=5 and *to=5
    /// returns to, matching MinDoublePointer's tie behaviour.
    /// </summary>
    internal static unsafe ulong* MinUlongPointer(ulong* t, ulong* to)
    {
        ulong* result;
        if (*t >= *to)
            result = to;
        else
            result = t;
        return result;
    }
    /// <summary>
    /// Placement delete counterpart: the memory belongs to the caller, so there is nothing to free
    /// and the body is empty.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place, ag.__clr_placement_new_t tag)
    {
    }
    /// <summary>
    /// Placement allocation: returns the caller-supplied address unchanged and ignores the size, so
    /// the object is built in storage the caller already owns and must keep alive.
    /// </summary>
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, ag.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    /// <summary>
    /// Identical big-endian packing to PackBytesAlpha; 0x01, 0x00, 0x00, 0xFF packs to 0x010000FF.
    /// </summary>
    internal static uint PackBytesBeta(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Runs ipk on the sequence first, then frees its memory only when bit 0 of flags is set, and
    /// returns this_ either way; the pointer must not be dereferenced once memory has been freed.
    /// </summary>
    internal static unsafe void* DisposeActionSequence(CPdfActionSequence* this_, uint flags)
    {
        ipk(this_);
        // Only the lowest bit matters: flags 1 or 3 release the 24-byte block, flags 0 or 2 leave
        // memory with the caller.
        if ((flags & 1) != 0)
            delete((void*) this_, 24);
        return (void*) this_;
    }
    /// <summary>
    /// Element address is base + position*8, where the base pointer is the first 8 bytes of the
    /// handle; position 3 gives base+24. Nothing is bounds-checked, so position must be below the
    /// array's element count.
    /// </summary>
    internal static unsafe CPdfAction** GetActionSlot(ActionArrayHandle* this_, ulong position)
    {
        return (CPdfAction**) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe CPdfAction** GetActionSlotAlt(ActionArrayHandle* this_, ulong position)
    {
        return (CPdfAction**) (((long) (position * 8)) + *((long*) this_));
    }
    /// <summary>
    /// Empty placement delete for the bl tag; caller-owned storage needs no release.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* place, bl.__clr_placement_new_t tag)
    {
    }
    /// <summary>
    /// Returns _Where unchanged, like the other AllocateArenaA overloads.
    /// </summary>
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, bl.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    /// <summary>
    /// Clears only the first int of the identifier, which is exactly the field
    /// IsObjectIdentifierSet tests, so the identifier reads as unset afterwards.
    /// </summary>
    internal static unsafe CPdfObjectIdentifier* ResetObjectIdentifier(CPdfObjectIdentifier* p)
    {
        *((int*) p) = 0;
        return p;
    }
    /// <summary>
    /// An identifier counts as set when its first int is nonzero; 0 is the unset marker that
    /// ResetObjectIdentifier writes.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsObjectIdentifierSet(CPdfObjectIdentifier* this_)
    {
        int isSet;
        if (*((int*) this_) == 0)
            isSet = 0;
        else
            isSet = 1;
        return isSet != 0;
    }
    /// <summary>
    /// True only when izf returns the mask unchanged, i.e. every requested bit comes back: with
    /// mask 0x6, a result of 0x6 gives true and 0x2 gives false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HasFormFieldFlags(CPdfFormField* this_, int mask)
    {
        return izf(this_, mask) == mask;
    }
    /// <summary>
    /// Ignores this_ and just passes the parser with the fixed code -999 to izi;
    /// ParseIndirectObjectB does exactly the same.
    /// </summary>
    internal static unsafe void ParseIndirectObjectA(CPdfIndirectObject* this_, CPdfParser* parser)
    {
        izi(parser, -999);
    }
    internal static unsafe void ParseIndirectObjectB(CPdfIndirectObject* this_, CPdfParser* parser)
    {
        izi(parser, -999);
    }
    /// <summary>
    /// Same big-endian packing as the other PackBytes variants.
    /// </summary>
    internal static uint PackBytesGamma(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Casts the handle to HandleFz* and hands it to fzm; the Dk and Dl variants and
    /// ReleaseHandleFz share this same path.
    /// </summary>
    internal static unsafe void ReleaseHandleDj(HandleDj* shareble)
    {
        fzm((HandleFz*) shareble);
    }
    internal static unsafe void ReleaseHandleDk(HandleDk* shareble)
    {
        fzm((HandleFz*) shareble);
    }
    internal static unsafe void ReleaseHandleDl(HandleDl* shareble)
    {
        fzm((HandleFz*) shareble);
    }
    /// <summary>
    /// Each tree wrapper is cast to TreeHandle* and passed to fzf, the same call ReleaseTree makes
    /// directly.
    /// </summary>
    internal static unsafe void ReleaseTreeLy(TreeLy* this_)
    {
        fzf((TreeHandle*) this_);
    }
    internal static unsafe void ReleaseTreeLz(TreeLz* this_)
    {
        fzf((TreeHandle*) this_);
    }
    internal static unsafe void ReleaseTreeMa(TreeMa* this_)
    {
        fzf((TreeHandle*) this_);
    }
    /// <summary>
    /// Reads the stored measure pointer without clearing it, so ownership stays with the block.
    /// </summary>
    internal static unsafe CPdfRectilinearMeasure* ReadRectilinearMeasure(NativeCppBlock084* this_)
    {
        return (CPdfRectilinearMeasure*) (*((long*) this_));
    }
    /// <summary>
    /// Zeroes the slot but does not release the measure it referenced.
    /// </summary>
    internal static unsafe NativeCppBlock084* ClearRectilinearMeasure(NativeCppBlock084* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Reads the annotation pointer held in the block's 8-byte slot.
    /// </summary>
    internal static unsafe CPdfAnnotation* ReadAnnotation(NativeCppBlock004* this_)
    {
        return (CPdfAnnotation*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock004* ClearAnnotation(NativeCppBlock004* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Points use a 16-byte stride: position 2 yields base+32. The caller must keep position below
    /// the element count.
    /// </summary>
    internal static unsafe CPdfPoint* GetPointAt(PointArrayHandle* this_, ulong position)
    {
        return (CPdfPoint*) (((long) (position * 16)) + *((long*) this_));
    }
    /// <summary>
    /// Same read as ReadMeasureAlt; both return the stored pointer unchanged.
    /// </summary>
    internal static unsafe CPdfMeasure* ReadMeasure(NativeCppBlock061* this_)
    {
        return (CPdfMeasure*) (*((long*) this_));
    }
    internal static unsafe CPdfMeasure* ReadMeasureAlt(NativeCppBlock061* this_)
    {
        return (CPdfMeasure*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock061* ClearMeasure(NativeCppBlock061* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Unlike the other readers this moves ownership out: the pointer is captured, the slot is
    /// zeroed, and the original value is returned, so a later clear or release of the block no
    /// longer sees the format.
    /// </summary>
    internal static unsafe CPdfNumberFormat* TakeNumberFormat(NativeCppBlock063* this_)
    {
        // Read before zeroing; swapping these two steps would always return null.
        long format = *((long*) this_);
        *((long*) this_) = 0;
        return (CPdfNumberFormat*) format;
    }
    /// <summary>
    /// Zeroes the slot without releasing whatever format it still held.
    /// </summary>
    internal static unsafe NativeCppBlock063* ClearNumberFormat(NativeCppBlock063* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Reads the object pointer held at offset 0 of the block.
    /// </summary>
    internal static unsafe ObjectHandleAlt* ReadObjectHandle(NativeCppBlock023* this_)
    {
        return (ObjectHandleAlt*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock023* ClearObjectHandle(NativeCppBlock023* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Quadrilaterals use a 64-byte stride: position 1 gives base+64. The position is not
    /// range-checked.
    /// </summary>
    internal static unsafe CPdfQuadrilateral* GetQuadrilateralAt(QuadrilateralArrayHandle* this_, ulong position)
    {
        return (CPdfQuadrilateral*) (((long) (position * 64)) + *((long*) this_));
    }
    /// <summary>
    /// The tree key stores a node pointer; it is returned reinterpreted as ulong*, without any
    /// check.
    /// </summary>
    internal static unsafe ulong* ReadTreeKeyHandle(TreeHandle.TreeKeyHandle* this_)
    {
        return (ulong*) (*((long*) this_));
    }
    /// <summary>
    /// Two keys are equal exactly when their stored node pointers are identical; it is an identity
    /// test, not a comparison of key contents.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreTreeKeysEqual(TreeHandle.TreeKeyHandle* this_, TreeHandle.TreeKeyHandle* it)
    {
        int differs;
        if (*((long*) this_) == *((long*) it))
            differs = 0;
        else
            differs = 1;
        return differs == 0;
    }
    /// <summary>
    /// Copies the cursor's node pointer into key j and returns j, so the key afterwards names the
    /// same node as the cursor.
    /// </summary>
    internal static unsafe TreeHandle.TreeKeyHandle* CopyTreeKey(TreeHandle.TreeCursorHandle* this_, TreeHandle.TreeKeyHandle* j)
    {
        *((long*) j) = *((long*) this_);
        return j;
    }
    /// <summary>
    /// Passes the tree to fzf, the call that the ReleaseTreeLy, Lz and Ma wrappers reach through a
    /// cast.
    /// </summary>
    internal static unsafe void ReleaseTree(TreeHandle* this_)
    {
        fzf(this_);
    }
    /// <summary>
    /// Writes a zero node pointer into cursor j; with the comparison helpers, a zeroed cursor
    /// equals any other zeroed cursor.
    /// </summary>
    internal static unsafe TreeHandle.TreeCursorHandle* ResetTreeIterator(TreeLz* this_, TreeHandle.TreeCursorHandle* j)
    {
        *((long*) j) = 0;
        return j;
    }
    internal static unsafe NativeCppBlock039* ClearFileSpecHandle(NativeCppBlock039* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Direct form of the fzm call that the ReleaseHandleDj, Dk and Dl wrappers make after casting.
    /// </summary>
    internal static unsafe void ReleaseHandleFz(HandleFz* this_)
    {
        fzm(this_);
    }
    /// <summary>
    /// Doubles use an 8-byte stride: position 4 gives base+32, with no bounds check.
    /// </summary>
    internal static unsafe double* GetDoubleAt(DoubleArrayHandle* this_, ulong position)
    {
        return (double*) (((long) (position * 8)) + *((long*) this_));
    }
    /// <summary>
    /// Returns the array's base pointer, which is the element at position 0 as seen by GetDoubleAt.
    /// </summary>
    internal static unsafe double* ReadDoubleArrayHandle(DoubleArrayHandle* this_)
    {
        return (double*) (*((long*) this_));
    }
    /// <summary>
    /// Reads the form field pointer; GetFormFieldAt returns addresses of these same 8-byte slots
    /// inside an array.
    /// </summary>
    internal static unsafe CPdfFormField* ReadFormFieldHandle(NativeCppBlock041* this_)
    {
        return (CPdfFormField*) (*((long*) this_));
    }
    internal static unsafe CPdfFormField* ReadFormFieldHandleAlt(NativeCppBlock041* this_)
    {
        return (CPdfFormField*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock041* ClearFormFieldHandle(NativeCppBlock041* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Reads the lock interface pointer; clearing it with ClearSyncLock does not release the lock.
    /// </summary>
    internal static unsafe IPdfSyncLock* ReadSyncLock(NativeCppBlock123* this_)
    {
        return (IPdfSyncLock*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock123* ClearSyncLock(NativeCppBlock123* p)
    {
        *((long*) p) = 0;
        return p;
    }
    /// <summary>
    /// Same slot read as ReadObjectRefAlt; the pointer is not validated.
    /// </summary>
    internal static unsafe CPdfObject* ReadObjectRef(NativeCppBlock065* this_)
    {
        return (CPdfObject*) (*((long*) this_));
    }
    internal static unsafe CPdfObject* ReadObjectRefAlt(NativeCppBlock065* this_)
    {
        return (CPdfObject*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock065* ClearObjectRef(NativeCppBlock065* p)
    {
        *((long*) p) = 0;
        return p;
    }
    internal static unsafe sbyte* ReadStringHandleAlt(StringHandle* this_)
    {
        return (sbyte*) (*((long*) this_));
    }
    internal static unsafe CPdfPoint* GetPointAtAlt(PointArrayHandle* this_, ulong position)
    {
        return (CPdfPoint*) (((long) (position * 16)) + *((long*) this_));
    }
    internal static unsafe CPdfQuadrilateral* GetQuadrilateralAtAlt(QuadrilateralArrayHandle* this_, ulong position)
    {
        return (CPdfQuadrilateral*) (((long) (position * 64)) + *((long*) this_));
    }
    /// <summary>
    /// Copies the 8-byte iterator state from it into this_ and returns this_ so assignments can be
    /// chained, with assignment semantics.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe oy.Iterator* AssignIterator(oy.Iterator* this_, oy.Iterator* it)
    {
        *((long*) this_) = *((long*) it);
        return this_;
    }
    /// <summary>
    /// A key is just the node address; it is stored as a long in the key's first 8 bytes.
    /// </summary>
    internal static unsafe TreeHandle.TreeKeyHandle* InitTreeKey(TreeHandle.TreeKeyHandle* this_, TreeHandle* tree, TreeHandle.TNode* node)
    {
        *((long*) this_) = (long) node;
        return this_;
    }
    /// <summary>
    /// Produces a cursor holding a null node pointer, the same state ResetTreeIterator produces.
    /// </summary>
    internal static unsafe TreeHandle.TreeCursorHandle* ResetTreeCursor(TreeHandle* this_, TreeHandle.TreeCursorHandle* j)
    {
        *((long*) j) = 0;
        return j;
    }
    internal static unsafe double* GetDoubleAtAlt(DoubleArrayHandle* this_, ulong position)
    {
        return (double*) (((long) (position * 8)) + *((long*) this_));
    }
    /// <summary>
    /// Cursor initialisation stores only the node address, which is what AreTreeCursorsEqual and
    /// CopyTreeKey later read.
    /// </summary>
    internal static unsafe TreeHandle.TreeCursorHandle* InitTreeCursor(TreeHandle.TreeCursorHandle* this_, TreeHandle* tree, TreeHandle.TNode* node)
    {
        *((long*) this_) = (long) node;
        return this_;
    }
    internal static unsafe QkHandle* ReadQkHandle(NativeCppBlock093* this_)
    {
        return (QkHandle*) (*((long*) this_));
    }
    /// <summary>
    /// Two-argument placement form: returns _Where as-is so the caller's storage receives the
    /// object.
    /// </summary>
    internal static unsafe void* AllocateInPlace(ulong _Size, void* _Where)
    {
        return _Where;
    }
    internal static unsafe void delete(void* pointer, void* place, ao.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, ao.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    /// <summary>
    /// Reads the array pointer; SetArrayHandle writes the same slot.
    /// </summary>
    internal static unsafe CPdfArray* ReadArrayHandle(NativeCppBlock006* this_)
    {
        return (CPdfArray*) (*((long*) this_));
    }
    internal static unsafe CPdfArray* ReadArrayHandleAlt(NativeCppBlock006* this_)
    {
        return (CPdfArray*) (*((long*) this_));
    }
    /// <summary>
    /// Overwrites the slot with obj; a previously stored array pointer is replaced without being
    /// released here.
    /// </summary>
    internal static unsafe NativeCppBlock006* SetArrayHandle(NativeCppBlock006* p_, CPdfArray* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, at.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, ae.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesDelta(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Passes subject, the private-key flag, the cancellation signal and the result buffer on to
    /// gam; validationTime is not forwarded to that call.
    /// </summary>
    internal static unsafe int FindCertificateInStore(PDF.CertificateStore* this_, CPdfCertificateName* subject, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool privateKeyRequired, CPdfDateTime* validationTime, IPdfCancellationSignal* cancellationSignal, sb* result)
    {
        return gam(this_, subject, privateKeyRequired, cancellationSignal, result);
    }
    /// <summary>
    /// Searches the CurrentUser location first and then LocalMachine, both writing into the same
    /// result buffer.
    /// </summary>
    internal static unsafe int FindCertificateInBothStores(System.Security.Cryptography.X509Certificates.StoreName storeName, IPdfEnvironment* env, CPdfCertificateName* subject, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool privateKeyRequired, IPdfCancellationSignal* cancellationSignal, sb* result)
    {
        int err = gam(storeName, System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, env, subject, privateKeyRequired, cancellationSignal, result);
        // A nonzero code from the CurrentUser search is returned immediately, so LocalMachine is
        // searched only after a zero return; the final return value is whatever the LocalMachine
        // call yields.
        if (err != 0)
            return err;
        return gam(storeName, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, env, subject, privateKeyRequired, cancellationSignal, result);
    }
    /// <summary>
    /// Reads the certificate store pointer held in the block; ReadCertificateStoreHandleAlt reads
    /// the same slot.
    /// </summary>
    internal static unsafe PDF.CertificateStore* ReadCertificateStoreHandle(NativeCppBlock124* this_)
    {
        return (PDF.CertificateStore*) (*((long*) this_));
    }
    internal static unsafe PDF.CertificateStore* ReadCertificateStoreHandleAlt(NativeCppBlock124* this_)
    {
        return (PDF.CertificateStore*) (*((long*) this_));
    }
    /// <summary>
    /// Replaces the stored store pointer with obj and returns the block.
    /// </summary>
    internal static unsafe NativeCppBlock124* SetCertificateStoreHandle(NativeCppBlock124* p_, PDF.CertificateStore* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    /// <summary>
    /// The slot holds the integer value of a GCHandle, so the managed Environment can be stored in
    /// native memory and recovered here.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PDF.Environment GetEnvironmentFromHandle(EnvironmentHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        // Converting IntPtr.Zero to GCHandle throws InvalidOperationException, so this must not be
        // called after FreeEnvironmentHandle has zeroed the slot.
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        // A target of another type raises InvalidCastException; a null target returns null.
        return ((PDF.Environment) handle.Target);
    }
    /// <summary>
    /// Frees the GCHandle so the Environment can be collected, then zeroes the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeEnvironmentHandle(EnvironmentHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        // Free comes first because it needs the handle value; zeroing afterwards means a repeated
        // free or get throws on the zero value instead of acting on a handle value that has since
        // been reused.
        handle.Free();
        *((long*) this_) = 0;
    }
    /// <summary>
    /// Allocates a normal (strong) GCHandle, which keeps t alive until FreeEnvironmentHandle runs;
    /// every allocation needs a matching free or the object is never collected.
    /// </summary>
    internal static unsafe EnvironmentHandle* AllocateEnvironmentHandle(EnvironmentHandle* p_, PDF.Environment t)
    {
        System.IntPtr handlePtr = ((System.IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(((System.Object) t)));
        *((long*) p_) = (long) handlePtr.ToPointer();
        return p_;
    }
    /// <summary>
    /// Reads the certificate implementation pointer without taking ownership.
    /// </summary>
    internal static unsafe CPdfCertificateImpl* ReadCertificateImplHandle(NativeCppBlock016* this_)
    {
        return (CPdfCertificateImpl*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock016* ClearCertificateImplHandle(NativeCppBlock016* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe CPdfCertificateImpl* ReadCertificateImplHandleAlt(NativeCppBlock016* this_)
    {
        return (CPdfCertificateImpl*) (*((long*) this_));
    }
    internal static unsafe void delete(void* pointer, void* place, aj.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, aj.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesEpsilon(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Reads the dictionary pointer; SetDictionaryHandle overwrites the same slot.
    /// </summary>
    internal static unsafe CPdfDictionary* ReadDictionaryHandle(NativeCppBlock027* this_)
    {
        return (CPdfDictionary*) (*((long*) this_));
    }
    internal static unsafe CPdfDictionary* ReadDictionaryHandleAlt(NativeCppBlock027* this_)
    {
        return (CPdfDictionary*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock027* SetDictionaryHandle(NativeCppBlock027* p_, CPdfDictionary* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    internal static unsafe void delete(void* pointer, void* place, au.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, au.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesZeta(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    internal static unsafe CPdfDocumentInfo* ReadDocumentInfoHandle(NativeCppBlock032* this_)
    {
        return (CPdfDocumentInfo*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock032* ClearDocumentInfoHandle(NativeCppBlock032* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    /// <summary>
    /// Returns the wide-char buffer pointer stored at the start of the handle.
    /// </summary>
    internal static unsafe char* ReadCharHandle(CharHandle* this_)
    {
        return (char*) (*((long*) this_));
    }
    /// <summary>
    /// Returns the address of an 8-byte slot, not its content: position 2 gives base+16, and
    /// ReadQjHandle then reads the qj pointer stored there.
    /// </summary>
    internal static unsafe NativeCppBlock094* GetQaAt(QaArrayHandle* this_, ulong position)
    {
        return (NativeCppBlock094*) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe qj* ReadQjHandle(NativeCppBlock094* this_)
    {
        return (qj*) (*((long*) this_));
    }
    internal static unsafe qj* ReadQjHandleAlt(NativeCppBlock094* this_)
    {
        return (qj*) (*((long*) this_));
    }
    /// <summary>
    /// Stores obj over the slot, replacing any prior value without releasing it.
    /// </summary>
    internal static unsafe NativeCppBlock094* SetQjHandle(NativeCppBlock094* p_, qj* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    internal static unsafe NativeCppBlock094* ClearQaHandle(NativeCppBlock094* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe void delete(void* pointer, void* place, bq.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, bq.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesEta(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Event objects live behind a GCHandle in the slot, as environments do; a zeroed slot makes
    /// the conversion throw.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PDF.Event GetEventFromHandle(EventHandleStruct* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        return ((PDF.Event) handle.Target);
    }
    /// <summary>
    /// Reuses the existing handle and only swaps its Target, so the handle must already have been
    /// allocated, for example by AllocateEmptyEventHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe EventHandleStruct* SetEventHandle(EventHandleStruct* this_, PDF.Event t)
    {
        // Conversion from the stored value throws if the slot is zero, so Set cannot be the first
        // call on a fresh block.
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Target = ((System.Object) t);
        return this_;
    }
    /// <summary>
    /// Releases the event handle and zeroes the slot; both get and set throw after this.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeEventHandle(EventHandleStruct* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Free();
        *((long*) this_) = 0;
    }
    /// <summary>
    /// Allocates a handle whose target is null, giving a valid handle that SetEventHandle can fill
    /// later and that GetEventFromHandle reads as null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe EventHandleStruct* AllocateEmptyEventHandle(EventHandleStruct* p_)
    {
        System.IntPtr handlePtr = ((System.IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(null));
        *((long*) p_) = (long) handlePtr.ToPointer();
        return p_;
    }
    internal static unsafe CPdfWidgetAnnotation* ReadWidgetHandle(NativeCppBlock118* this_)
    {
        return (CPdfWidgetAnnotation*) (*((long*) this_));
    }
    internal static unsafe CPdfWidgetAnnotation* ReadWidgetHandleAlt(NativeCppBlock118* this_)
    {
        return (CPdfWidgetAnnotation*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock118* ClearWidgetHandle(NativeCppBlock118* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe CPdfEvent* ReadEventHandle(NativeCppBlock033* this_)
    {
        return (CPdfEvent*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock033* ClearEventHandle(NativeCppBlock033* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe void delete(void* pointer, void* place, bo.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, bo.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesTheta(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Passes false as the second argument to gft along with the result buffer, and returns gft's
    /// code.
    /// </summary>
    internal static unsafe int ReadJsValueAsString(CPdfJSValue* this_, CPdfAsciiStringBuffer* result)
    {
        return gft(this_, false, result);
    }
    /// <summary>
    /// Ei and Ej go through gjg after a cast to HandleFa*, while Ek and El go through gjf via
    /// HandleEz*.
    /// </summary>
    internal static unsafe void ReleaseHandleEi(HandleEi* shareble)
    {
        gjg((HandleFa*) shareble);
    }
    internal static unsafe void ReleaseHandleEk(HandleEk* shareble)
    {
        gjf((HandleEz*) shareble);
    }
    internal static unsafe void ReleaseHandleEj(HandleEj* shareble)
    {
        gjg((HandleFa*) shareble);
    }
    internal static unsafe void ReleaseHandleEl(HandleEl* shareble)
    {
        gjf((HandleEz*) shareble);
    }
    /// <summary>
    /// ResetPluginA, B and C have empty bodies, so calling them has no effect.
    /// </summary>
    internal static unsafe void ResetPluginA(CEventHandlerJSPlugin* this_)
    {
    }
    internal static unsafe void ResetPluginB(CEventHandlerJSPlugin* this_)
    {
    }
    internal static unsafe void ResetPluginC(CEventHandlerJSPlugin* this_)
    {
    }
    /// <summary>
    /// Returns -997 without touching path or result, so *result keeps whatever the caller put
    /// there.
    /// </summary>
    internal static unsafe int OpenDocumentFromPath(CEventHandlerJSPlugin* this_, di* path, CPdfDocument** result)
    {
        return -997;
    }
    /// <summary>
    /// Returns the same -997 code as OpenDocumentFromPath, leaving *result unwritten regardless of
    /// the size.
    /// </summary>
    internal static unsafe int CreateDocumentWithSize(CEventHandlerJSPlugin* this_, double width, double height, CPdfDocument** result)
    {
        return -997;
    }
    /// <summary>
    /// Reads the named action pointer held at offset 0.
    /// </summary>
    internal static unsafe CPdfActionNamed* ReadNamedActionHandle(NativeCppBlock003* this_)
    {
        return (CPdfActionNamed*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock003* ClearNamedActionHandle(NativeCppBlock003* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    /// <summary>
    /// Reads the plugin pointer; the Alt version returns the same value.
    /// </summary>
    internal static unsafe CEventHandlerJSPlugin* ReadPluginHandle(PluginHandle* this_)
    {
        return (CEventHandlerJSPlugin*) (*((long*) this_));
    }
    internal static unsafe CEventHandlerJSPlugin* ReadPluginHandleAlt(PluginHandle* this_)
    {
        return (CEventHandlerJSPlugin*) (*((long*) this_));
    }
    internal static unsafe PluginHandle* ClearPluginHandle(PluginHandle* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe CEventHandler* ReadEventHandlerHandle(EventHandlerHandle* this_)
    {
        return (CEventHandler*) (*((long*) this_));
    }
    internal static unsafe CEventHandler* ReadEventHandlerHandleAlt(EventHandlerHandle* this_)
    {
        return (CEventHandler*) (*((long*) this_));
    }
    /// <summary>
    /// Replaces the stored handler pointer with obj and returns the block for chaining.
    /// </summary>
    internal static unsafe EventHandlerHandle* SetEventHandlerHandle(EventHandlerHandle* p_, CEventHandler* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    /// <summary>
    /// Recovers the ClearScript V8ScriptEngine kept behind a GCHandle; the slot must hold a live
    /// handle value.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Microsoft.ClearScript.V8.V8ScriptEngine GetScriptEngineFromHandle(ScriptEngineHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        return ((Microsoft.ClearScript.V8.V8ScriptEngine) handle.Target);
    }
    [System.Security.SecuritySafeCritical]
    internal static unsafe Microsoft.ClearScript.V8.V8ScriptEngine GetScriptEngineFromHandleAlt(ScriptEngineHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        return ((Microsoft.ClearScript.V8.V8ScriptEngine) handle.Target);
    }
    /// <summary>
    /// Retargets the existing handle to t; if the slot is zero, the conversion throws before any
    /// assignment happens.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ScriptEngineHandle* SetScriptEngineHandle(ScriptEngineHandle* this_, Microsoft.ClearScript.V8.V8ScriptEngine t)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Target = ((System.Object) t);
        return this_;
    }
    /// <summary>
    /// Frees the engine's GCHandle and zeroes the slot; this releases only the handle, it does not
    /// dispose the engine.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeScriptEngineHandle(ScriptEngineHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Free();
        *((long*) this_) = 0;
    }
    /// <summary>
    /// Creates a strong handle for the engine and stores its integer value; pairs with
    /// FreeScriptEngineHandle.
    /// </summary>
    internal static unsafe ScriptEngineHandle* AllocateScriptEngineHandle(ScriptEngineHandle* p_, Microsoft.ClearScript.V8.V8ScriptEngine t)
    {
        System.IntPtr handlePtr = ((System.IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(((System.Object) t)));
        *((long*) p_) = (long) handlePtr.ToPointer();
        return p_;
    }
    /// <summary>
    /// Same retarget pattern as SetScriptEngineHandle, used after AllocateEnvironmentHandle has
    /// created the handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe EnvironmentHandle* SetEnvironmentHandle(EnvironmentHandle* this_, PDF.Environment t)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Target = ((System.Object) t);
        return this_;
    }
    /// <summary>
    /// Direct forms of the gjf and gjg calls that the Ei to El wrappers reach through casts.
    /// </summary>
    internal static unsafe void ReleaseHandleEz(HandleEz* shareble)
    {
        gjf(shareble);
    }
    internal static unsafe void ReleaseHandleFa(HandleFa* shareble)
    {
        gjg(shareble);
    }
    internal static unsafe NativeCppBlock047* ClearHandleFb(NativeCppBlock047* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe NativeCppBlock048* ClearHandleFd(NativeCppBlock048* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    /// <summary>
    /// Returns the address of slot position (8-byte stride), which ReadJsValueHandle then
    /// dereferences; position 0 equals ReadFnArrayHandle's result.
    /// </summary>
    internal static unsafe NativeCppBlock050* GetFnAt(FnArrayHandle* this_, ulong position)
    {
        return (NativeCppBlock050*) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe NativeCppBlock050* ReadFnArrayHandle(FnArrayHandle* this_)
    {
        return (NativeCppBlock050*) (*((long*) this_));
    }
    internal static unsafe CPdfJSValue* ReadJsValueHandle(NativeCppBlock050* this_)
    {
        return (CPdfJSValue*) (*((long*) this_));
    }
    internal static unsafe CPdfJSValue* ReadJsValueHandleAlt(NativeCppBlock050* this_)
    {
        return (CPdfJSValue*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock050* ClearFnHandle(NativeCppBlock050* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe NativeCppBlock050* GetFnAtAlt(FnArrayHandle* this_, ulong position)
    {
        return (NativeCppBlock050*) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe void delete(void* pointer, void* place, ap.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, ap.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesIota(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    internal static unsafe void delete(void* pointer, void* place, an.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, an.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesKappa(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    internal static unsafe void delete(void* pointer, void* place, af.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, af.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesLambda(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Reads the ref-object interface pointer; ClearRefObjectHandle only zeroes it.
    /// </summary>
    internal static unsafe IPdfRefObject* ReadRefObjectHandle(NativeCppBlock122* this_)
    {
        return (IPdfRefObject*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock122* ClearRefObjectHandle(NativeCppBlock122* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    internal static unsafe CPdfCancellationSignal* ReadCancellationSignalHandle(NativeCppBlock010* this_)
    {
        return (CPdfCancellationSignal*) (*((long*) this_));
    }
    /// <summary>
    /// Stores the cancellation signal pointer, overwriting any prior value.
    /// </summary>
    internal static unsafe NativeCppBlock010* SetCancellationSignalHandle(NativeCppBlock010* p_, CPdfCancellationSignal* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    /// <summary>
    /// The stored target is a boxed value type, so the caller receives the box held by the handle,
    /// and a null target gives null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.ValueType GetValueTypeFromHandle(ValueTypeHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        return ((System.ValueType) handle.Target);
    }
    /// <summary>
    /// Swaps in a new boxed value for the existing handle, which must already exist, for example
    /// from AllocateEmptyValueTypeHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ValueTypeHandle* SetValueTypeHandle(ValueTypeHandle* this_, System.ValueType t)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Target = ((System.Object) t);
        return this_;
    }
    /// <summary>
    /// Frees the handle then zeroes the slot, following the same order as the other Free methods.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeValueTypeHandle(ValueTypeHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Free();
        *((long*) this_) = 0;
    }
    /// <summary>
    /// Allocates a handle with a null target so a value can be set later without reallocating.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ValueTypeHandle* AllocateEmptyValueTypeHandle(ValueTypeHandle* p_)
    {
        System.IntPtr handlePtr = ((System.IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(null));
        *((long*) p_) = (long) handlePtr.ToPointer();
        return p_;
    }
    /// <summary>
    /// Reads the document pointer; ClearDocumentHandle zeroes it without releasing the document.
    /// </summary>
    internal static unsafe CPdfDocument* ReadDocumentHandle(NativeCppBlock029* this_)
    {
        return (CPdfDocument*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock029* ClearDocumentHandle(NativeCppBlock029* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    /// <summary>
    /// Identifiers use an 8-byte stride: position 5 gives base+40.
    /// </summary>
    internal static unsafe CPdfObjectIdentifier* GetObjectIdentifierAt(ObjectIdentifierArrayHandle* this_, ulong position)
    {
        return (CPdfObjectIdentifier*) (((long) (position * 8)) + *((long*) this_));
    }
    /// <summary>
    /// Returns a slot address inside the form field array, which ReadFormFieldValue then
    /// dereferences.
    /// </summary>
    internal static unsafe NativeCppBlock041* GetFormFieldAt(FormFieldArrayHandle* this_, ulong position)
    {
        return (NativeCppBlock041*) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe CPdfFormField* ReadFormFieldValue(NativeCppBlock041* this_)
    {
        return (CPdfFormField*) (*((long*) this_));
    }
    /// <summary>
    /// Reads the signature pointer; the Alt version is identical.
    /// </summary>
    internal static unsafe CPdfSignature* ReadSignatureHandle(NativeCppBlock103* this_)
    {
        return (CPdfSignature*) (*((long*) this_));
    }
    internal static unsafe CPdfSignature* ReadSignatureHandleAlt(NativeCppBlock103* this_)
    {
        return (CPdfSignature*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock103* ClearSignatureHandle(NativeCppBlock103* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    /// <summary>
    /// Cursors are equal when they hold the same node address; two zeroed cursors compare equal.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreTreeCursorsEqual(TreeHandle.TreeCursorHandle* this_, TreeHandle.TreeCursorHandle* it)
    {
        return *((long*) this_) == *((long*) it);
    }
    internal static unsafe CPdfObjectIdentifier* GetObjectIdentifierAtAlt(ObjectIdentifierArrayHandle* this_, ulong position)
    {
        return (CPdfObjectIdentifier*) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe NativeCppBlock041* GetFormFieldAtAlt(FormFieldArrayHandle* this_, ulong position)
    {
        return (NativeCppBlock041*) (((long) (position * 8)) + *((long*) this_));
    }
    /// <summary>
    /// Three-way comparison of the pointed-to values: 3 vs 7 gives -1, 7 vs 3 gives 1, equal values
    /// give 0. Using explicit comparisons instead of subtraction avoids wraparound for large ulong
    /// values.
    /// </summary>
    internal static unsafe int CompareUlongPointers(ulong* l, ulong* r)
    {
        ulong right;
        ulong left = (*((ulong*) l));
        right = (*((ulong*) r));
        if (left < right)
            return -1;
        else
            return left > right ? 1 : 0;
    }
    /// <summary>
    /// Slot address at 8-byte stride, read afterwards by ReadQkFromQb.
    /// </summary>
    internal static unsafe NativeCppBlock093* GetQbAt(QbArrayHandle* this_, ulong position)
    {
        return (NativeCppBlock093*) (((long) (position * 8)) + *((long*) this_));
    }
    internal static unsafe QkHandle* ReadQkFromQb(NativeCppBlock093* this_)
    {
        return (QkHandle*) (*((long*) this_));
    }
    /// <summary>
    /// Returns the pointer to the smaller int; ties return `to`, as in MinUlongPointer.
    /// </summary>
    internal static unsafe int* MinIntPointer(int* t, int* to)
    {
        int* result;
        if (*t >= *to)
            result = to;
        else
            result = t;
        return result;
    }
    internal static unsafe void delete(void* pointer, void* place, aq.__clr_placement_new_t tag)
    {
    }
    internal static unsafe void* AllocateArenaA(ulong _Size, void* _Where, aq.__clr_placement_new_t _Unknown)
    {
        return _Where;
    }
    internal static uint PackBytesMu(byte b0, byte b1, byte b2, byte b3)
    {
        return ((((((uint) b0) << 8) | ((uint) b1)) << 8) | ((uint) b2)) << 8 | ((uint) b3);
    }
    /// <summary>
    /// Tx and Ty both cast to HandleUf* and go through gpc.
    /// </summary>
    internal static unsafe void ReleaseHandleTx(HandleTx* shareble)
    {
        gpc((HandleUf*) shareble);
    }
    internal static unsafe void ReleaseHandleTy(HandleTy* shareble)
    {
        gpc((HandleUf*) shareble);
    }
    /// <summary>
    /// Reads the simple object pointer; SetSimpleObjectHandle writes the same slot.
    /// </summary>
    internal static unsafe CPdfSimpleObject* ReadSimpleObjectHandle(NativeCppBlock105* this_)
    {
        return (CPdfSimpleObject*) (*((long*) this_));
    }
    internal static unsafe CPdfSimpleObject* ReadSimpleObjectHandleAlt(NativeCppBlock105* this_)
    {
        return (CPdfSimpleObject*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock105* SetSimpleObjectHandle(NativeCppBlock105* p_, CPdfSimpleObject* obj)
    {
        *((long*) p_) = (long) obj;
        return p_;
    }
    /// <summary>
    /// A third reader of the same file specification slot, returning the identical pointer.
    /// </summary>
    internal static unsafe CPdfFileSpecification* ReadFileSpecHandleThird(NativeCppBlock039* this_)
    {
        return (CPdfFileSpecification*) (*((long*) this_));
    }
    /// <summary>
    /// Reads the name dictionary pointer; ClearNameDictionaryHandle zeroes it without releasing the
    /// object.
    /// </summary>
    internal static unsafe CPdfNameDictionary* ReadNameDictionaryHandle(NativeCppBlock062* this_)
    {
        return (CPdfNameDictionary*) (*((long*) this_));
    }
    internal static unsafe CPdfNameDictionary* ReadNameDictionaryHandleAlt(NativeCppBlock062* this_)
    {
        return (CPdfNameDictionary*) (*((long*) this_));
    }
    internal static unsafe NativeCppBlock062* ClearNameDictionaryHandle(NativeCppBlock062* p_)
    {
        *((long*) p_) = 0;
        return p_;
    }
    /// <summary>
    /// The handle holds a WeakReference wrapper, not the dictionary itself, so the dictionary can
    /// be collected; callers must use TryGetTarget and handle a missing target.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe System.WeakReference<PDF.NameDictionary> GetWeakNameDictionaryFromHandle(WeakNameDictionaryHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        return ((System.WeakReference<PDF.NameDictionary>) handle.Target);
    }
    /// <summary>
    /// Swaps the WeakReference object behind an existing handle; a zero slot makes the conversion
    /// throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe WeakNameDictionaryHandle* SetWeakNameDictionaryHandle(WeakNameDictionaryHandle* this_, System.WeakReference<PDF.NameDictionary> t)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Target = ((System.Object) t);
        return this_;
    }
    /// <summary>
    /// Frees the handle to the WeakReference wrapper and zeroes the slot; later gets or sets on
    /// this block throw until a new handle is stored.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeWeakNameDictionaryHandle(WeakNameDictionaryHandle* this_)
    {
        System.IntPtr handlePtr = new System.IntPtr(*((long*) this_));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle) handlePtr);
        handle.Free();
        *((long*) this_) = 0;
    }
}
