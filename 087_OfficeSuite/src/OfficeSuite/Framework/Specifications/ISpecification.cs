namespace OfficeSuite.Framework
{
    /// <summary>
    /// A rule that a candidate either satisfies or not.
    /// </summary>
    public interface ISpecification<T>
    {
        bool IsSatisfiedBy(T candidate);

        ISpecification<T> And(ISpecification<T> other);

        ISpecification<T> AndNot(ISpecification<T> other);
    }
}
