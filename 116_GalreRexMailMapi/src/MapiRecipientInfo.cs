/*
 * Holds the display name and address of one recipient taken from a MAPI recipient descriptor.
 */
namespace GalreRex.Mail.Mapi
{
    public class MapiRecipientInfo
    {
        public string Name;
        public string Address;
    }
}
