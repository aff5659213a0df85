using System;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// A specification that joins with others: And holds when both hold, AndNot when this one holds
    /// and the other does not.
    /// </summary>
    public abstract class CompositeSpecification<T> : ISpecification<T>
    {
        public abstract bool IsSatisfiedBy(T candidate);

        public ISpecification<T> And(ISpecification<T> other)
            => new PredicateSpecification(c => IsSatisfiedBy(c) && other.IsSatisfiedBy(c));

        public ISpecification<T> AndNot(ISpecification<T> other)
            => new PredicateSpecification(c => IsSatisfiedBy(c) && !other.IsSatisfiedBy(c));

        private sealed class PredicateSpecification : CompositeSpecification<T>
        {
            private readonly Func<T, bool> predicate;

            public PredicateSpecification(Func<T, bool> predicate)
            {
                this.predicate = predicate;
            }

            public override bool IsSatisfiedBy(T candidate) => predicate(candidate);
        }
    }
}
