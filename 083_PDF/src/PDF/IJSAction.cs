/*
 * Single-method unit of work, the type that RunOnMainThread accepts and that CJSAction implements.
 */
namespace PDF
{
    public interface IJSAction
    {
        void Run();
    }
}
