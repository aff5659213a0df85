using System.Linq.Expressions;
using OfficeSuite.Framework;

namespace OfficeSuite.Storage.Data
{
    public class Query
    {
        public static Query<T> All<T>() where T : IDbEntity
        {
            return new Query<T>();
        }


        /// <summary>
        /// The nested holder creates one shared Query&lt;T&gt; per T, on first access to
        /// Instance.
        /// </summary>
        private class AllQuery<T> where T : IDbEntity
        {
            public static readonly Query<T> Instance = new Query<T>();
        }
    }


    public struct RepositoryOptions
    {
        public bool RaiseEvents { get; set; }
    }
}
