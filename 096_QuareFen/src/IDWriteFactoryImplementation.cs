/*
 * Declares an IDWriteFactory implementation for dynamic interface casting whose function table
 * lives in a static my_Vft at a fixed address.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using QuareFen.Windows.Text;

[DynamicInterfaceCastableImplementation]
internal interface IDWriteFactoryImplementation : IDWriteFactory
{
    [FixedAddressValueType]
    public static readonly my_Vft Vtable;
}
