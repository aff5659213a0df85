/// <summary>
/// The engine's global functions, which the wrapper calls through Module1, come from the engine
/// (its stand-in is stubs/PDFEngine).
/// </summary>
internal partial class Module1 : PDFEngine.Module1
{
}
