/*
 * Turns a ProcessIdentification into a ProcessRegistry. The registry is named "process-registry2-"
 * plus the product family name, and it takes the process type cast to int and a fixed 1024. A null
 * identification or a blank family name throws before any registry is built.
 */
using QuareFen.Diagnostics;
using QuareFen.Windows.Threading;
using System;

namespace QuareFen.Windows.Diagnostics
{
    public class ProcessRegistryFactory : IProcessRegistryFactory
    {
        public IProcessRegistry CreateProcessRegistry(ProcessIdentification processIdentification)
        {
            if (processIdentification == null)
                throw new ArgumentNullException(nameof(processIdentification));

            var commonName = ProcessRegistryCommonNameProvider.GetName(processIdentification.ProductFamilyName);
            return new ProcessRegistry(commonName, (int)processIdentification.ProcessType, 1024);
        }


        private static class ProcessRegistryCommonNameProvider
        {
            public static string GetName(string suffix)
            {
                if (string.IsNullOrWhiteSpace(suffix))
                    throw new ArgumentException($"'{nameof(suffix)}' cannot be null or whitespace.", nameof(suffix));

                // For an unpackaged process this gives "process-registry2-Non-Packaged"; packaged
                // processes get their package family name instead.
                return $"process-registry2-{suffix}";
            }
        }
    }
}
