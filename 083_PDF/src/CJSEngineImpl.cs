/*
 * Reserves a 264-byte native layout with no readable fields, whose lone long only sets its
 * alignment. It also nests JSEvalScriptWrapper, which bundles a script string with a
 * result-handler pointer and an object-callback pointer behind read-only properties.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size=264), NativeCppClass]
internal struct CJSEngineImpl
{
    private long alignmentMember;

    [SuppressMessage("Microsoft.Design", "CA1034")]
    public struct JSEvalScriptWrapper
    {
        /// <summary>
        /// Nothing here assigns these fields, so a default wrapper yields two null pointers and a
        /// null Script.
        /// </summary>
        private unsafe CPdfJSResultHandler* m_pResultHandler;
        private unsafe IPdfJSObjectCallback* m_pCallback;
        private string m_strScript;
        public unsafe CPdfJSResultHandler* ResultHandler
        {
            get
            {
                return this.m_pResultHandler;
            }
        }
        public string Script
        {
            get
            {
                return this.m_strScript;
            }
        }
        public unsafe IPdfJSObjectCallback* Callback
        {
            get
            {
                return this.m_pCallback;
            }
        }
    }
}
