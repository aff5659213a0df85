using System;
using System.IO;

namespace PDF
{
    /// <summary>
    /// Represents a general action.
    /// </summary>
    public partial class Action : IDisposable
    {
        /// <summary>
        /// Returns PdfAction object.
        /// </summary>
        public unsafe CPdfAction* PdfAction
        {
            // Hands out the raw native pointer; it stays valid only while this Action is alive and
            // undisposed.
            get
            {
                return m_pAction;
            }
        }

        /// <summary>
        /// Checks whether action's type is correct. 
        /// It's owerwritten by derived classes.
        /// </summary>
        /// <param name="type"></param>
        public void CheckType( CPdfAction.TType type )
        {
        }

        /// <summary>
        /// Disposes this object and all of its unmanaged resources.
        /// </summary>
        /// <param name="disposing">true if called from IDispose.Dispose, false if called during finalization.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Release frees the native action; later use of PdfAction after this points at freed
            // memory.
            Release();
        }

        /// <override></override>
        public void Dispose()
        {
            // Releases native state first, then suppresses the finalizer so the release does not
            // run a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Pointer to CPdfAction instance.
        /// </summary>
        protected unsafe CPdfAction* m_pAction;
    }

    /// <summary>
    /// Represents a URI action.
    /// </summary>
    public partial class ActionURI : Action
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ActionURI( CPdfAction* action ) : base(action)
        {
        }
    }

    /// <summary>
    /// Represents a GoTo action.
    /// </summary>
    public partial class ActionGoTo : Action
    {
        /// <summary>
        /// Wraps an existing native action pointer; the base constructor takes over that pointer.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ActionGoTo( CPdfAction* action ) : base(action)
        {
        }

        /// <summary>
        /// Where the action goes; null when the action names no destination.
        /// </summary>
        public unsafe Destination Destination
        {
            get
            {
                CPdfDestination* destination = Module1.ActionGoToGetDestination(m_pAction);
                GC.KeepAlive(this);
                return Destination.FromNative(destination);
            }
        }
    }

    /// <summary>
    /// Represents a JavaScript action.
    /// </summary>
    public class ActionJS : Action
    {
        /// <summary>
        /// Wraps an existing native action pointer; the base constructor takes over that pointer.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ActionJS( CPdfAction* action ) : base(action)
        {
        }
    }

    /// <summary>
    /// Represents a Named action.
    /// </summary>
    public class ActionNamed : Action
    {
        /// <summary>
        /// Wraps an existing native action pointer; the base constructor takes over that pointer.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ActionNamed( CPdfAction* action ) : base(action)
        {
        }
    }

    /// <summary>
    /// Represents a GoToR action.
    /// </summary>
    public class ActionGoToRemote : Action
    {
        /// <summary>
        /// Wraps an existing native action pointer; the base constructor takes over that pointer.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ActionGoToRemote( CPdfAction* action ) : base(action)
        {
        }
    }

    /// <summary>
    /// Represents a ResetForm action.
    /// </summary>
    public class ActionResetForm : Action
    {
        /// <summary>
        /// Wraps an existing native action pointer; the base constructor takes over that pointer.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe ActionResetForm( CPdfAction* action ) : base(action)
        {
        }
    }

    /// <summary>
    /// Represents a Launch action.
    /// </summary>
    public class ActionLaunch : Action
    {
        public unsafe ActionLaunch( CPdfAction* action ) : base(action)
        {
            // The file to launch, where the action names one.
            CPdfFileSpecification* fileSpecification = ((CPdfActionLaunch*)action)->GetFileSpecification();
            if (fileSpecification != null)
                m_pFileSpecification = FileSpecification.Create(null, fileSpecification);
        }

        /// <summary>
        /// Returns FileSpecification object.
        /// </summary>
        public FileSpecification FileSpecification
        {
            // Returns the cached wrapper as is, so disposing it also affects this action's view of
            // the file.
            get
            {
                return m_pFileSpecification;
            }
        }

        /// <summary>
        /// File specification object.
        /// </summary>
        private FileSpecification m_pFileSpecification;
    }

    /// <summary>
    /// Represents a PDF file specification in legacy format.
    /// </summary>
    public partial class FileSpecification : IDisposable
    {
        /// <summary>
        /// Returns file name specified by 'F' key.
        /// </summary>
        public unsafe string? Name
        {
            get
            {
                // The native getter is called once for the test and again for the value; a null
                // result maps to a null string.
                var res = Module1.FileSpecificationGetName(m_pFS)!=null ? Module1.FileSpecificationGetName(m_pFS) : null;
                if (res != null)
                {
                    // Copies the native characters into a managed string before KeepAlive, so the
                    // buffer is read while the owner is still alive.
                    var resString = new string(res);
                    GC.KeepAlive(this);
                    return resString;
                }
                // KeepAlive runs on both paths, so the native object lives through either return.
                GC.KeepAlive(this);
                return null;
            }
        }
    
        /// <summary>
        /// Returns file size.
        /// </summary>
        public int? Size
        {
            // Null means no size was recorded for this file specification.
            get
            {
                return mSize;
            }
        }

        /// <summary>
        /// Returns file modification time.
        /// </summary>
        public string? ModificationTime
        {
            get
            {
                return mModificationTime;
            }
        }

        /// <summary>
        /// Returns file creation time.
        /// </summary>
        public string? CreationTime
        {
            get
            {
                return mCreationTime;
            }
        }

        /// <summary>
        /// Returns MIME type.
        /// </summary>
        public string? MimeType
        {
            get
            {
                return mMimeType;
            }
        }
    
        /// <summary>
        /// Returns file system name specified by 'FS' key.
        /// </summary>
        public unsafe string? FileSystem
        {
            get
            {
                // Same pattern as Name: a null native result gives null, otherwise a managed copy
                // is made.
                var res = Module1.FileSpecificationGetFileSystem(m_pFS)!=null ? Module1.FileSpecificationGetFileSystem(m_pFS) : null;
                if (res != null)
                {
                    var resString = new string(res);
                    GC.KeepAlive(this);
                    return resString;
                }
                GC.KeepAlive(this);
                return null;
            }
        }

        /// <summary>
        /// Factory method.
        /// </summary>
        [CLSCompliant(false)]
        public static unsafe FileSpecification Create(CPdfDocument* document, CPdfFileSpecification* fileSpecification)
        {
            // Init must succeed before the wrapper is returned; on failure ThrowIfError throws and
            // the half-built object is never handed out.
            FileSpecification res = new FileSpecification();
            Error.ThrowIfError(res.Init(document, fileSpecification));
            return res;
        }

        /// <summary>
        /// Returns the CPdfFileSpecification object.
        /// </summary>
        /// <returns>The CPdfFileSpecification object.</returns>
        [CLSCompliant(false)]
        internal unsafe CPdfFileSpecification* PdfFileSpecification()
        {
            // Internal raw pointer; callers must keep this wrapper alive while they use it.
            return m_pFS;
        }

        /// <summary>
        /// Disposes this object and all of its unmanaged resources.
        /// </summary>
        /// <param name="disposing">true if called from IDispose.Dispose, false if called during finalization.</param>
        protected virtual void Dispose(bool disposing)
        {
            Release();
        }

        /// <override></override>
        public void Dispose()
        {
            // Native release happens first, then finalization is suppressed to avoid a second
            // release.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Pointer to CPdfFileSpecification.
        /// </summary>
        private unsafe CPdfFileSpecification* m_pFS;

        /// <summary>
        /// File size.
        /// </summary>
        private int? mSize;

        /// <summary>
        /// File modification time.
        /// </summary>
        private string? mModificationTime;

        /// <summary>
        /// File creation time.
        /// </summary>
        private string? mCreationTime;

        /// <summary>
        /// MIME type.
        /// </summary>
        private string? mMimeType;
    }
}
