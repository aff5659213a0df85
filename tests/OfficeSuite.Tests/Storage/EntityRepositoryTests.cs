using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using OfficeSuite.Storage;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using OfficeSuite.Storage.Mappings;
using Xunit;

namespace OfficeSuite.Tests.Storage
{
    /// <summary>
    /// 090's storage: entities mapped to a table, written and queried through BaseDbRepository and its
    /// LINQ translators.
    /// </summary>
    public class EntityRepositoryTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-entities-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly SQLiteConnection connection;
        private readonly BaseDbContext context;
        private readonly NoteRepository notes;

        public EntityRepositoryTests()
        {
            connection = new SQLiteConnection("Data Source=" + file);
            connection.Open();
            using (var create = new SQLiteCommand("CREATE TABLE Note (Id INTEGER PRIMARY KEY, Title TEXT, Rank INTEGER);", connection))
            {
                create.ExecuteNonQuery();
            }

            IEntityMapProvider mappings = EntityMapBuilder.BuildMappingProvider(collection => collection.Add(new EntityMapping<Note>
            {
                EntityType = typeof(Note),
                Table = "Note",
                PropertyMappings = new IPropertyDescriptor[]
                {
                    new IdPropertyDescriptor<Note> { Set = (note, id) => note.Id = id },
                    new StringPropertyDescriptor<Note> { Name = nameof(Note.Title), Get = note => note.Title, Set = (note, title) => note.Title = title },
                    new IntPropertyDescriptor<Note> { Name = nameof(Note.Rank), Get = note => note.Rank, Set = (note, rank) => note.Rank = rank },
                },
            }));
            context = new BaseDbContext(new Handle(connection), mappings);
            notes = new NoteRepository(context);
        }

        public void Dispose()
        {
            context.Dispose();
            connection.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        [Fact]
        public void EntityIsInsertedReadUpdatedAndDeleted()
        {
            var note = new Note { Title = "Plan", Rank = 2 };
            notes.Insert(note);
            Assert.False(note.IsNew);

            Note read = notes.Get(note.Id);
            Assert.Equal("Plan", read.Title);
            read.Title = "Plan B";
            notes.Update(read);
            Assert.Equal("Plan B", notes.Get(note.Id).Title);

            notes.Delete(read);
            Assert.Null(notes.Get(note.Id));
        }

        [Fact]
        public void QueriesAreTranslatedWithEscapedLikeAndOrder()
        {
            notes.Insert(new[] { new Note { Title = "50% off", Rank = 3 }, new Note { Title = "500 offers", Rank = 1 }, new Note { Title = "a_b", Rank = 2 } });

            Assert.Equal(new[] { "50% off" }, notes.Get(notes.Where(n => n.Title.Contains("0% o"))).Select(n => n.Title));
            Assert.Equal(new[] { "a_b" }, notes.Get(notes.Where(n => n.Title.StartsWith("a_"))).Select(n => n.Title));
            Assert.Equal(new[] { "50% off", "a_b", "500 offers" }, notes.Get(notes.OrderByDescending(n => n.Rank)).Select(n => n.Title));
            Assert.Equal(2, notes.Count(n => n.Rank > 1));
        }

        public class Note : BaseDbEntity
        {
            private string title;
            private int rank;

            public string Title { get => title; set { title = value; AddDirtyProperty(); } }

            public int Rank { get => rank; set { rank = value; AddDirtyProperty(); } }
        }

        private sealed class NoteRepository(IDbQueryExecutor queryExecutor) : BaseDbRepository<Note>(queryExecutor)
        {
            protected override Note CreateInstance() => new Note();

            public override void Delete(Note entity) => Delete(new Query<Note>().Where(n => n.Id == entity.Id));

            public override Note Get(int id) => FirstOrDefault(new Query<Note>().Where(n => n.Id == id));

            public OrderedQuery<Note> OrderByDescending<TKey>(System.Linq.Expressions.Expression<Func<Note, TKey>> key) => new Query<Note>().OrderByDescending(key);
        }

        private sealed class Handle(IDbConnection connection) : IConnectionReleaseHandle
        {
            public IDbConnection Connection { get; } = connection;

            public void Dispose()
            {
            }
        }
    }
}
