/*
 * Pairs the COM class id with the interface id requested when creating an object.
 */
using System;

namespace QuareFen.Windows.Packages
{
    public class ComClassDescriptor
    {
        public Guid CLSID { get; set; }

        public Guid IID { get; set; }
    }
}
