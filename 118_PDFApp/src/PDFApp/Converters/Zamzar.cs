/*
 * Declares the class Zamzar, which has no members.
 */
namespace PDFApp.Converters
{
  class Zamzar
  {
  }
}
