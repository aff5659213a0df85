/*
 * Declares fixed-size value types that mirror native C++ layout classes, so managed code can hold
 * and cast pointers to them without knowing their fields. Each struct declares only one leading
 * private field, and the StructLayout Size sets its full byte length. Pointer casts between these
 * types, as done by the wrapper classes, rely only on the addresses, not on any field beyond the
 * first.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

		// --CPdfBlockLayoutElement------
		[StructLayout( LayoutKind.Sequential, Size = 136 )]
	    [NativeCppClass]
        internal struct  CPdfBlockLayoutElement
		{
			/// <summary>
			/// Only named field; the remaining bytes up to 136 exist solely through the Size
			/// attribute and cannot be reached by name.
			/// </summary>
			private Int64 type;
        }

		// --CPdfInlineLayoutElement------
		[StructLayout( LayoutKind.Sequential, Size = 80 )]
	    [NativeCppClass]
        internal struct  CPdfInlineLayoutElement
		{
			private Int64 type;
        }

		// --CPdfLayoutGroup------
		[StructLayout( LayoutKind.Sequential, Size = 160 )]
	    [NativeCppClass]
        internal struct  CPdfLayoutGroup
		{
			private Int64 type;
        }

		// --CPdfLineBreak------
		[StructLayout( LayoutKind.Sequential, Size = 80 )]
	    [NativeCppClass]
        internal struct  CPdfLineBreak
		{
			private Int64 type;
        }

		// --CPdfTextBlock------
		[StructLayout( LayoutKind.Sequential, Size = 200 )]
	    [NativeCppClass]
        internal struct  CPdfTextBlock
		{
			private Int64 type;
		    /// <summary>
		    /// A nested type adds no bytes to the enclosing struct, whose 200 bytes come only from
		    /// its own Size; this one is separately fixed at 16.
		    /// </summary>
		    [StructLayout( LayoutKind.Sequential, Size = 16 )]
		    [NativeCppClass]
		    [UnsafeValueType]
            [CLSCompliant(false)]
            public struct TLineMetrics
		    {
		        /// <summary>
		        /// Only named field of the 16 bytes; the rest are reserved by Size.
		        /// </summary>
		        private double ascentAboveBaseline;
            }
        }

		// --CPdfTextSpan------
		[StructLayout( LayoutKind.Sequential, Size = 144 )]
	    [NativeCppClass]
        internal struct  CPdfTextSpan
		{
			private Int64 type;
		    /// <summary>
		    /// Like the nested type above, this 24-byte type is separate from the outer struct's
		    /// 144-byte layout.
		    /// </summary>
		    [StructLayout( LayoutKind.Sequential, Size = 24 )]
		    [NativeCppClass]
		    [UnsafeValueType]
		    internal struct TTextNode
		    {
		        private Int64 head;
            }
        }
