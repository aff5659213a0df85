/*
 * Parameterless void callback signature.
 */
namespace MiraLor.ResourceManagement
{
    public delegate void OfficeCallBack();
}
