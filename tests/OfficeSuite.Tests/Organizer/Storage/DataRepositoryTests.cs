using System;
using System.Linq;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Storage
{
    /// <summary>
    /// The rules of 038's data context and repositories, through the application store's signatures.
    /// </summary>
    public class DataRepositoryTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly AppStoreDbContext store;

        public DataRepositoryTests()
        {
            new ApplicationStoreMigrationService(fixture.LocalAccount, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().ToList();
            store = new AppStoreDbContext(new DataSource(fixture.FileProvider.GetApplicationStoreFileName(), "main"), DataConnectionOptions.Blocking, fixture.Logger);
        }

        public void Dispose()
        {
            store.Dispose();
            fixture.Dispose();
        }

        private static Signature NewSignature(string name) => new Signature { Name = name, Type = SignatureFlags.UserDefined, Content = name };

        [Fact]
        public void WritesOfATransactionDisposedUncommittedAreRolledBack()
        {
            bool? committed = null;
            store.WriteLockReleased += (sender, wasCommitted) => committed = wasCommitted;

            using (store.BeginTransaction())
            {
                store.Signatures.Insert(NewSignature("Draft"));
                Assert.Single(store.Signatures.FindIds(SignatureColumn.Name, "Draft"));
            }

            Assert.False(committed);
            Assert.Empty(store.Signatures.FindIds(SignatureColumn.Name, "Draft"));
        }

        [Fact]
        public void NestedTransactionIsCommittedWithTheOuterOne()
        {
            using (Transaction outer = store.BeginTransaction())
            {
                using (Transaction inner = store.BeginTransaction())
                {
                    Assert.Same(outer, inner);
                    store.Signatures.Insert(NewSignature("Kept"));
                    inner.Commit();
                }
                outer.Commit();
            }

            Assert.Single(store.Signatures.FindIds(SignatureColumn.Name, "Kept"));

            // A rollback at the inner level undoes the whole transaction, though the outer level commits.
            using (Transaction outer = store.BeginTransaction())
            {
                using (Transaction inner = store.BeginTransaction())
                {
                    store.Signatures.Insert(NewSignature("Dropped"));
                    inner.Rollback();
                }
                outer.Commit();
            }

            Assert.Empty(store.Signatures.FindIds(SignatureColumn.Name, "Dropped"));
        }

        [Fact]
        public void PartialReadLoadsOnlyTheAskedColumns()
        {
            Signature stored = NewSignature("Partial");
            store.Signatures.Insert(stored);

            Signature partial = Assert.Single(store.Signatures.FindPartial(new[] { stored.Id }, new[] { SignatureColumn.Name }));

            Assert.Equal("Partial", partial.Name);
            Assert.Throws<InvalidOperationException>(() => partial.Content);
        }

        [Fact]
        public void IdsAreFoundInAndOutsideAListOfValues()
        {
            store.Signatures.Insert(new[] { NewSignature("A"), NewSignature("B"), NewSignature("C") });
            ulong[] all = store.Signatures.GetAllIds().ToArray();

            Assert.Equal(2, store.Signatures.FindIdsWhereIn(SignatureColumn.Name, new[] { "A", "C" }).Count);
            Assert.Equal(all.Except(store.Signatures.FindIdsWhereIn(SignatureColumn.Name, new[] { "B" })), store.Signatures.FindIdsWhereNotIn(SignatureColumn.Name, new[] { "B" }));
            Assert.Equal(3, store.Signatures.Find(all).Count);
        }
    }
}
