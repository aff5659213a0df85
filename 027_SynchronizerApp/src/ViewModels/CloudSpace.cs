/*
 * Pairs a used size with a maximum as unsigned counts; the constructor throws ArgumentException
 * when size exceeds maximum, and equal values are accepted.
 */
using System;

namespace SynchronizerApp.ViewModels
{
    public class CloudSpace
    {
        public CloudSpace(ulong size, ulong maximum)
        {
            if (size > maximum)
            {
                throw new ArgumentException($"{size} should be < than {maximum}");
            }

            Size = size;
            Maximum = maximum;
        }

        public ulong Maximum { get; set; }

        public ulong Size { get; set; }
    }
}
