/*
 * Keeps a raw IPdfJSAction pointer, stored as given with null allowed, behind the IJSAction
 * interface.
 */
using System.Runtime.CompilerServices;

internal partial struct CJSAction : PDF.IJSAction
{
    private unsafe IPdfJSAction* m_action;

    public unsafe CJSAction(IPdfJSAction* action)
    {
        m_action = action;
    }
}
