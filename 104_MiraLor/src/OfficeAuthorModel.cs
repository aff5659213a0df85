namespace MiraLor
{
    /// <summary>
    /// The author that comments and revisions are written under (ICurrentAuthorProvider.CurrentAuthor):
    /// the name shown, its description and which kind of author it is.
    /// </summary>
    public class OfficeAuthorModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public AuthorType Type { get; set; }
    }
}
