/*
 * Read-only pair of a process type and product family name, from which a process registry name is
 * derived.
 */
#nullable enable

namespace QuareFen.Windows.Diagnostics
{
    public class ProcessIdentification
    {
        public ProcessIdentification(ProcessType processType, string productFamilyName)
        {
            ProcessType = processType;
            ProductFamilyName = productFamilyName;
        }

        public ProcessType ProcessType { get; }
        public string ProductFamilyName { get; }
    }
}
