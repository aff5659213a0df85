/*
 * One caption entry: its label text and a number format code.
 */
namespace MiraLor.Settings
{
    public interface ICaptionSettings
    {
        string Caption { get; set; }
        int NumberFormat { get; set; }
    }
}
