namespace LorraTec.Database.Entities
{
    /// <summary>
    /// One page of a book as the index reads it. MJBN is numeric here because the index stores it
    /// as a number.
    /// </summary>
    public class BookPage
    {
        public string Content { get; set; }
        public int PageNo { get; set; }
        public long MJBN { get; set; }
        public string BookName { get; set; }
    }
}
