namespace MiraLor
{
    /// <summary>
    /// Represents a blank document template found in the Templates menu.
    /// </summary>
    public class BlankDocumentTemplate : FileMenuNewFileItemTemplates
    {
        /// <summary>
        /// Creates an instance of a <see cref="BlankDocumentTemplate"/>
        /// </summary>
        /// <param name="title">The name of the template.</param>
        public BlankDocumentTemplate(string title) : base(title, null, null, string.Empty)
        {}
        
        /// <summary>
        /// See base.
        /// </summary>
        public override bool IsBlankDocument => true;
        
        /// <summary>
        /// A fixed id, so UI automation can find the blank entry apart from the named templates.
        /// </summary>
        public override string AutomationId => "BlankDocumentItem";
    }
    }
