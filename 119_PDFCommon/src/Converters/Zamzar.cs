/*
 * Declares an internal class that has only an empty parameterless constructor and no behavior.
 */
namespace PDFCommon.Converters
{
    class Zamzar
    {
        public Zamzar()
        {

        }
    }
}
