namespace quarefen {

using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;

/// <summary>
/// Native wrapper for value type 'InchesPoint' in 'MeasureTypes.h'
/// </summary>
[DebuggerDisplay("x = {x.Value}\", y = {y.Value}\"")]
public class InchesPoint : IDisposable, IEquatable<InchesPoint>
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public InchesPoint(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(InchesPoint obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~InchesPoint()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock(this) {
            if(swigCPtr.Handle != IntPtr.Zero) {
                if(swigCMemOwn) {
                    swigCMemOwn = false;
                    MeasureTypesPINVOKE.delete_InchesPoint(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    // point comparisons ===================================================

    public static bool operator == (InchesPoint a, InchesPoint b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator != (InchesPoint a, InchesPoint b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        InchesPoint point = other as InchesPoint;
        return (point is not null) && this == point;
    }

    public bool Equals(InchesPoint other)
    {
        return (other is not null) && _Equals(other);
    }

    public override int GetHashCode()
    {
        return (x.Value, y.Value).GetHashCode();
    }

    public MeasureTypes.Inches x {
        set {
            MeasureTypesPINVOKE.InchesPoint_x_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesPoint_x_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public MeasureTypes.Inches y {
        set {
            MeasureTypesPINVOKE.InchesPoint_y_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesPoint_y_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public InchesPoint(MeasureTypes.Inches _x, MeasureTypes.Inches _y) : this(MeasureTypesPINVOKE.new_InchesPoint__SWIG_0(_x.Value, _y.Value), true)
    {
    }

    public InchesPoint() : this(MeasureTypesPINVOKE.new_InchesPoint__SWIG_1(), true)
    {
    }

    public InchesPoint(InchesPoint arg0) : this(MeasureTypesPINVOKE.new_InchesPoint__SWIG_2(getCPtr(arg0)), true)
    {
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    }

    private bool _Equals(InchesPoint other)
    {
        bool result = MeasureTypesPINVOKE.InchesPoint__Equals(swigCPtr, getCPtr(other));
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

} // class InchesPoint

/// <summary>
/// Native wrapper for value type 'InchesSize' in 'MeasureTypes.h'
/// </summary>
[DebuggerDisplay("width = {width.Value}\", height = {height.Value}\"")]
public class InchesSize : IDisposable, IEquatable<InchesSize>
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public InchesSize(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(InchesSize obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~InchesSize()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock(this) {
            if(swigCPtr.Handle != IntPtr.Zero) {
                if(swigCMemOwn) {
                    swigCMemOwn = false;
                    MeasureTypesPINVOKE.delete_InchesSize(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    // size comparisons ===================================================

    public static bool operator == (InchesSize a, InchesSize b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator != (InchesSize a, InchesSize b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        InchesSize size = other as InchesSize;
        return (size is not null) && this == size;
    }
    
    public bool Equals(InchesSize other)
    {
        return (other is not null) && _Equals(other);
    }

    public override int GetHashCode()
    {
        return (width.Value, height.Value).GetHashCode();
    }

    public MeasureTypes.Inches width {
        set {
            MeasureTypesPINVOKE.InchesSize_width_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesSize_width_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public MeasureTypes.Inches height {
        set {
            MeasureTypesPINVOKE.InchesSize_height_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesSize_height_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public InchesSize(MeasureTypes.Inches _width, MeasureTypes.Inches _height) : this(MeasureTypesPINVOKE.new_InchesSize__SWIG_0(_width.Value, _height.Value), true)
    {
    }

    public InchesSize() : this(MeasureTypesPINVOKE.new_InchesSize__SWIG_1(), true)
    {
    }

    public InchesSize(InchesSize arg0) : this(MeasureTypesPINVOKE.new_InchesSize__SWIG_2(getCPtr(arg0)), true)
    {
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    }

    private bool _Equals(InchesSize other)
    {
        bool result = MeasureTypesPINVOKE.InchesSize__Equals(swigCPtr, getCPtr(other));
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

} // class InchesSize

/// <summary>
/// Native wrapper for value type 'InchesRect' in 'MeasureTypes.h'
/// </summary>
[DebuggerDisplay("origin = (x = {origin.x.Value}\", y = {origin.y.Value}\"), size = (width = {size.width.Value}\", height = {size.height.Value}\")")]
public class InchesRect : IDisposable, IEquatable<InchesRect>
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public InchesRect(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(InchesRect obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~InchesRect()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock(this) {
            if(swigCPtr.Handle != IntPtr.Zero) {
                if(swigCMemOwn) {
                    swigCMemOwn = false;
                    MeasureTypesPINVOKE.delete_InchesRect(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    // rect comparisons ===================================================

    public static bool operator == (InchesRect a, InchesRect b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator != (InchesRect a, InchesRect b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        InchesRect rect = other as InchesRect;
        return (rect is not null) && this == rect;
    }

    public bool Equals(InchesRect other)
    {
        return (other is not null) && _Equals(other);
    }

    public override int GetHashCode()
    {
        return (origin.x.Value, origin.y.Value, size.width.Value, size.height.Value).GetHashCode();
    }

    public InchesPoint origin {
        set {
            MeasureTypesPINVOKE.InchesRect_origin_set(swigCPtr, InchesPoint.getCPtr(value));
        } 
        get {
            IntPtr cPtr = MeasureTypesPINVOKE.InchesRect_origin_get(swigCPtr);
            if(cPtr == IntPtr.Zero)
                return null;
            InchesPoint ret = new InchesPoint(cPtr, false);
            DocumentLibrary.CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
            return ret;
        } 
    }

    public InchesSize size {
        set {
            MeasureTypesPINVOKE.InchesRect_size_set(swigCPtr, InchesSize.getCPtr(value));
        } 
        get {
            IntPtr cPtr = MeasureTypesPINVOKE.InchesRect_size_get(swigCPtr);
            if(cPtr == IntPtr.Zero)
                return null;
            InchesSize ret = new InchesSize(cPtr, false);
            DocumentLibrary.CommonDotNetBE.SwigKeepOwnerAlive(ret, this);
            return ret;
        } 
    }

    public InchesRect() : this(MeasureTypesPINVOKE.new_InchesRect__SWIG_0(), true)
    {
    }

    public InchesRect(InchesPoint o, InchesSize s) : this(MeasureTypesPINVOKE.new_InchesRect__SWIG_1(InchesPoint.getCPtr(o), InchesSize.getCPtr(s)), true)
    {
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    }

    public InchesRect(MeasureTypes.Inches left, MeasureTypes.Inches top, MeasureTypes.Inches width, MeasureTypes.Inches height) : this(MeasureTypesPINVOKE.new_InchesRect__SWIG_2(left.Value, top.Value, width.Value, height.Value), true)
    {
    }

    public InchesRect(InchesRect arg0) : this(MeasureTypesPINVOKE.new_InchesRect__SWIG_3(getCPtr(arg0)), true)
    {
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    }

    private bool _Equals(InchesRect other)
    {
        bool result = MeasureTypesPINVOKE.InchesRect__Equals(swigCPtr, getCPtr(other));
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

} // class InchesRect

/// <summary>
/// Native wrapper for value type 'TwipsThickness' in 'MeasureTypes.h'
/// </summary>
[DebuggerDisplay("left = {left.Value}tw, top = {top.Value}tw, right = {right.Value}tw, bottom = {bottom.Value}tw")]
public class TwipsThickness : IDisposable, IEquatable<TwipsThickness>
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public TwipsThickness(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(TwipsThickness obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~TwipsThickness()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock(this) {
            if(swigCPtr.Handle != IntPtr.Zero) {
                if(swigCMemOwn) {
                    swigCMemOwn = false;
                    MeasureTypesPINVOKE.delete_TwipsThickness(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    // thickness comparisons ===================================================

    public static bool operator == (TwipsThickness a, TwipsThickness b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator != (TwipsThickness a, TwipsThickness b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        TwipsThickness thickness = other as TwipsThickness;
        return (thickness is not null) && this == thickness;
    }

    public bool Equals(TwipsThickness other)
    {
        return (other is not null) && _Equals(other);
    }

    public override int GetHashCode()
    {
        return (left.Value, top.Value, right.Value, bottom.Value).GetHashCode();
    }

    public MeasureTypes.Twips left {
        set {
            MeasureTypesPINVOKE.TwipsThickness_left_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.TwipsThickness_left_get(swigCPtr);
            return (MeasureTypes.Twips)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
        } 
    }

    public MeasureTypes.Twips top {
        set {
            MeasureTypesPINVOKE.TwipsThickness_top_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.TwipsThickness_top_get(swigCPtr);
            return (MeasureTypes.Twips)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
        } 
    }

    public MeasureTypes.Twips right {
        set {
            MeasureTypesPINVOKE.TwipsThickness_right_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.TwipsThickness_right_get(swigCPtr);
            return (MeasureTypes.Twips)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
        } 
    }

    public MeasureTypes.Twips bottom {
        set {
            MeasureTypesPINVOKE.TwipsThickness_bottom_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.TwipsThickness_bottom_get(swigCPtr);
            return (MeasureTypes.Twips)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Twips));
        } 
    }

    public TwipsThickness() : this(MeasureTypesPINVOKE.new_TwipsThickness__SWIG_0(), true)
    {
    }

    public TwipsThickness(MeasureTypes.Twips _left, MeasureTypes.Twips _top, MeasureTypes.Twips _right, MeasureTypes.Twips _bottom) : this(MeasureTypesPINVOKE.new_TwipsThickness__SWIG_1(_left.Value, _top.Value, _right.Value, _bottom.Value), true)
    {
    }

    public TwipsThickness(TwipsThickness arg0) : this(MeasureTypesPINVOKE.new_TwipsThickness__SWIG_2(getCPtr(arg0)), true)
    {
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    }

    private bool _Equals(TwipsThickness other)
    {
        bool result = MeasureTypesPINVOKE.TwipsThickness__Equals(swigCPtr, getCPtr(other));
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

} // class TwipsThickness

/// <summary>
/// Native wrapper for value type 'InchesThickness' in 'MeasureTypes.h'
/// </summary>
[DebuggerDisplay("left = {left.Value}\", top = {top.Value}\", right = {right.Value}\", bottom = {bottom.Value}\"")]
public class InchesThickness : IDisposable, IEquatable<InchesThickness>
{
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public InchesThickness(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(InchesThickness obj)
    {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~InchesThickness()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock(this) {
            if(swigCPtr.Handle != IntPtr.Zero) {
                if(swigCMemOwn) {
                    swigCMemOwn = false;
                    MeasureTypesPINVOKE.delete_InchesThickness(swigCPtr);
                }
                swigCPtr = new HandleRef(null, IntPtr.Zero);
            }
            GC.SuppressFinalize(this);
        }
    }

    // thickness comparisons ===================================================

    public static bool operator == (InchesThickness a, InchesThickness b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator != (InchesThickness a, InchesThickness b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        InchesThickness thickness = other as InchesThickness;
        return (thickness is not null) && this == thickness;
    }

    public bool Equals(InchesThickness other)
    {
        return (other is not null) && _Equals(other);
    }

    public override int GetHashCode()
    {
        return (left.Value, top.Value, right.Value, bottom.Value).GetHashCode();
    }

    public MeasureTypes.Inches left {
        set {
            MeasureTypesPINVOKE.InchesThickness_left_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesThickness_left_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public MeasureTypes.Inches top {
        set {
            MeasureTypesPINVOKE.InchesThickness_top_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesThickness_top_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public MeasureTypes.Inches right {
        set {
            MeasureTypesPINVOKE.InchesThickness_right_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesThickness_right_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public MeasureTypes.Inches bottom {
        set {
            MeasureTypesPINVOKE.InchesThickness_bottom_set(swigCPtr, ref value);
        } 
        get {
            IntPtr cPtr =  MeasureTypesPINVOKE.InchesThickness_bottom_get(swigCPtr);
            return (MeasureTypes.Inches)Marshal.PtrToStructure(cPtr, typeof(MeasureTypes.Inches));
        } 
    }

    public InchesThickness() : this(MeasureTypesPINVOKE.new_InchesThickness__SWIG_0(), true)
    {
    }

    public InchesThickness(MeasureTypes.Inches _left, MeasureTypes.Inches _top, MeasureTypes.Inches _right, MeasureTypes.Inches _bottom) : this(MeasureTypesPINVOKE.new_InchesThickness__SWIG_1(_left.Value, _top.Value, _right.Value, _bottom.Value), true)
    {
    }

    public InchesThickness(InchesThickness arg0) : this(MeasureTypesPINVOKE.new_InchesThickness__SWIG_2(getCPtr(arg0)), true)
    {
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
    }

    private bool _Equals(InchesThickness other)
    {
        bool result = MeasureTypesPINVOKE.InchesThickness__Equals(swigCPtr, getCPtr(other));
        if(MeasureTypesPINVOKE.SWIGPendingException.Pending)
            throw MeasureTypesPINVOKE.SWIGPendingException.Retrieve();
        return result;
    }

} // class InchesThickness

}
