/*
 * Maps the integer identity column of an IDbEntity. The constructor assigns Set, which wires
 * SetValue to write the column value into Id. Get always returns the entity's Id, Name defaults to
 * "Id" and IsIdentity defaults to true.
 */
using OfficeSuite.Storage.Data;
using System;

namespace OfficeSuite.Storage.Mappings
{
    public class IdPropertyDescriptor<T> : PropertyDescriptor<T> where T : IDbEntity
    {
        public override string Name { get; set; } = "Id";

        public override bool IsIdentity { get; set; } = true;

        public IdPropertyDescriptor()
        {
            Set = (e, v) => e.Id = v;
        }

        private Action<T, int> set;
        public Action<T, int> Set
        {
            get
            {
                return set;
            }
            set
            {
                set = value;
                // The boxed value must be a long for the first unboxing to succeed, and the
                // narrowing to int then keeps the low 32 bits in an unchecked context.
                SetValue = (e, d) => set(e, (int)(long)ReadValue(d));
            }
        }

        public override Func<T, object> Get => (e) => e.Id;
    }
}
