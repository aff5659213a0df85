using System.Threading;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// A boolean that threads read and write without a lock.
    /// </summary>
    public class AtomicBoolean
    {
        private int value;

        public AtomicBoolean(bool value)
        {
            this.value = value ? 1 : 0;
        }

        public bool Value => Volatile.Read(ref this.value) == 1;

        public static implicit operator bool(AtomicBoolean atomicBoolean) => atomicBoolean.Value;

        public void SetValue(bool value)
        {
            Interlocked.Exchange(ref this.value, value ? 1 : 0);
        }

        /// <summary>
        /// Sets the value to newValue only when it is expected; true when it was set.
        /// </summary>
        public bool CompareAndSet(bool expected, bool newValue)
        {
            var expectedValue = expected ? 1 : 0;
            return Interlocked.CompareExchange(ref this.value, newValue ? 1 : 0, expectedValue) == expectedValue;
        }
    }
}
