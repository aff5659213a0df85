/*
 * Maps managed projection types to the COM class and interface ids needed to create them. The
 * constructor seeds four entries. Callers read them through the type indexer, and Add can register
 * or replace more later.
 */
using Microsoft.Management.Deployment;
using System;
using System.Collections.Generic;

namespace QuareFen.Windows.Packages
{
    public class ComDescriptorRegistry
    {
        /// <summary>
        /// Keyed by exact Type, so a derived or interface type finds no entry unless it is
        /// registered itself.
        /// </summary>
        private Dictionary<Type, ComClassDescriptor> _typeDescriptorMap = new Dictionary<Type, ComClassDescriptor>();

        public ComDescriptorRegistry()
        {
            Add(typeof(PackageManager), new ComClassDescriptor
            {
                CLSID = new Guid("C53A4F16-787E-42A4-B304-29EFFB4BF597"),
                IID = new Guid("B375E3B9-F2E0-5C93-87A7-B67497F7E593")
            });

            Add(typeof(FindPackagesOptions), new ComClassDescriptor
            {
                CLSID = new Guid("572DED96-9C60-4526-8F92-EE7D91D38C1A"),
                IID = new Guid("A5270EDD-7DA7-57A3-BACE-F2593553561F")
            });

            Add(typeof(PackageMatchFilter), new ComClassDescriptor
            {
                CLSID = new Guid("D02C9DAF-99DC-429C-B503-4E504E4AB000"),
                IID = new Guid("D981ECA3-4DE5-5AD7-967A-698C7D60FC3B")
            });

            Add(typeof(InstallOptions), new ComClassDescriptor
            {
                CLSID = new Guid("1095F097-EB96-453B-B4E6-1613637F3B14"),
                IID = new Guid("6EE9DB69-AB48-5E72-A474-33A924CD23B3")
            });
        }

        public ComClassDescriptor this[Type type]
        {
            get
            {
                // A missing type throws KeyNotFoundException naming the type rather than returning
                // null, so callers never receive an empty descriptor.
                if (_typeDescriptorMap.TryGetValue(type, out var descriptor))
                {
                    return descriptor;
                }

                throw new KeyNotFoundException($"No {nameof(ComClassDescriptor)} found for type {type.FullName}");
            }
        }

        /// <summary>
        /// Uses the indexer setter, so registering a type again replaces its earlier descriptor
        /// instead of throwing as Dictionary.Add would.
        /// </summary>
        public void Add(Type type, ComClassDescriptor descriptor) => _typeDescriptorMap[type] = descriptor;
    }
}
