/*
 * Optional-value struct with Select and SelectMany, so query syntax can chain steps that may yield
 * nothing. ToMaybe helpers map sentinel values to empty. A value counts as present only when it is
 * not null, so default(Maybe<T>), NONE and anything built from null are all empty.
 */
using System;
using System.Linq;

namespace TextEditing
{
    public struct Maybe<T>
    {

        #region Impl.


        public static Maybe<T> NONE { get; }

        public readonly bool HasValue;
        readonly T Value;

        public Maybe(T value)
        {

            Value = value;
            // For non-nullable value types this is always true, so new Maybe<int>(0) has a value.
            HasValue = !(Value is null);
        }

        public R Match<R>(Func<T, R> leftFunc, Func<R> rightFunc)
            => HasValue ?
            (leftFunc == null ? throw new ArgumentNullException(nameof(leftFunc)) : leftFunc(Value))
            : (rightFunc == null ? throw new ArgumentNullException(nameof(rightFunc)) : rightFunc());

        public void Match(Action<T> leftFunc, Action rightFunc)
            => Match(tl => { leftFunc(tl); return 0; }
                        , () => { rightFunc(); return 0; }
                    );

        public Maybe<R> Select<R>(Func<T, R> func) => SelectMany(x => new Maybe<R>(func(x)));

        public Maybe<R> SelectMany<C, R>(Func<T, Maybe<C>> collectionSelector, Func<T, C, R> resultSelector)
            => SelectMany(value => collectionSelector(value).Select(c => resultSelector(value, c)));

        /// <summary>
        /// An empty input skips func and yields default, which is empty.
        /// </summary>
        public Maybe<R> SelectMany<R>(Func<T, Maybe<R>> func) => HasValue ? func(Value) : default;

        public T ValueOr(T or) => HasValue ? Value : or;

        public T ValueOr(Func<T> or) => HasValue ? Value : or();
        #endregion Impl.
    }

    public static class MaybeExtensions
    {
        /// <summary>
        /// The MAX_SHAPE_ID sentinel maps to empty.
        /// </summary>
        public static Maybe<DocumentLibrary.ShapeIdType> ToMaybe(this DocumentLibrary.ShapeIdType left)
            => left != DocumentLibrary.CommonDotNetBE.MAX_SHAPE_ID ? new Maybe<DocumentLibrary.ShapeIdType>(left) : Maybe<DocumentLibrary.ShapeIdType>.NONE;

        /// <summary>
        /// False maps to empty, so in a query chain a condition acts as a filter.
        /// </summary>
        public static Maybe<bool> ToMaybe(this bool b) => b ? new Maybe<bool>(true) : Maybe<bool>.NONE;

        public static Maybe<T> ToMaybe<T>(this T o) where T : class
            => o != null ? new Maybe<T>(o) : Maybe<T>.NONE;
    }
}
