using System;
using System.Runtime.InteropServices;

namespace PDF
{
    /// <summary>
    /// Text field flags are tested and set through FormField's masked flag helpers.
    /// </summary>
    public class TextFormField : FormField
    {
        /// <summary>
        /// Wrapped SDK object.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe CPdfTextFormField* PdfTextFormField()
        {
            // Plain pointer cast; valid only because the constructor took a CPdfTextFormField.
            return (CPdfTextFormField*)PdfFormField();
        }

        [CLSCompliant(false)]
        public unsafe TextFormField(Document document, CPdfTextFormField* field) : base( document, (CPdfFormField*)field)
        {
        }

        /// <summary>
        /// Sets the maximum length of a field's value in chars.
        /// </summary>
        public unsafe int MaxLength
        {
            get
            {
                int value = Module1.TextFormFieldGetMaxLength((CPdfTextFormField*)PdfFormField());
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // The native result is ignored, so a rejected length raises no error here.
                Module1.TextFormFieldSetMaxLength((CPdfTextFormField*)PdfFormField(), value);
                GC.KeepAlive(this);
            }
        }
        
        /// <summary>
        /// Get or Set value of the multiline flag.
        /// </summary>
        public unsafe bool IsMultiline
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 4096 is bit 13.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 4096)==4096;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(4096, value);
            }
        }

        /// <summary>
        /// Get or Set value of the password flag.
        /// </summary>
        public unsafe bool IsPassword
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 8192 is bit 14.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 8192)==8192;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(8192, value);
            }
        }

        /// <summary>
        /// Get or Set value of the comb flag.
        /// </summary>
        public unsafe bool IsComb
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 16777216 is bit 25.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 16777216)==16777216;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(16777216, value);
            }
        }

        /// <summary>
        /// Get or Set value of the rich text flag.
        /// </summary>
        public unsafe bool IsRichText
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 33554432 is bit 26; ButtonFormField uses the same bit for radios in unison.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 33554432)== 33554432;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(33554432, value);
            }
        }

        /// <summary>
        /// Gets or set value of DoNotScroll flag.
        /// </summary>
        public unsafe bool DoNotScroll
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 8388608 is bit 24.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 8388608)==8388608;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(8388608, value);
            }
        }
    }

    /// <summary>
    /// Button kind is chosen by flag bits; radio and push-button are separate bits, neither checked
    /// against the other here.
    /// </summary>
    public partial class ButtonFormField : FormField
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ButtonFormField(Document document, CPdfButtonField* field) : base( document, (CPdfFormField*)field)
        {
        }

        /// <summary>
        /// Plain pointer cast; valid only because the constructor took a CPdfButtonField.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe CPdfButtonField* PdfButtonField()
        {
            return (CPdfButtonField*)PdfFormField();
        }

        /// <summary>
        /// Get or Set value of the Radio button flag.
        /// </summary>
        public unsafe bool IsRadioButton
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 32768 is bit 16.
                bool value = Module1.FormFieldGetFlags( PdfFormField(), 32768 )==32768;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(32768, value);
            }
        }
        
        /// <summary>
        /// Get or Set value of the Push button flag.
        /// </summary>
        public unsafe bool IsPushButton
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 65536 is bit 17.
                bool value = Module1.FormFieldGetFlags( PdfFormField(), 65536 )==65536;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(65536, value);
            }
        }
        
        /// <summary>
        /// Get or Set value of the no toggle to off flag.
        /// </summary>
        public unsafe bool IsNoToggleToOff
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // 16384 is bit 15.
                bool value = Module1.FormFieldGetFlags( PdfFormField(), 16384 )==16384;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(16384, value);
            }
        }

        /// <summary>
        /// Get or Set value of the radios in unison flag.
        /// </summary>
        public unsafe bool IsRadiosInUnison
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Bit 26, the same bit TextFormField uses for rich text; its meaning depends on
                // the field type.
                bool value = Module1.FormFieldGetFlags(PdfFormField(), 33554432)==33554432;
                GC.KeepAlive(this);
                return value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetFlag(33554432, value);
            }
        }
    }
}
