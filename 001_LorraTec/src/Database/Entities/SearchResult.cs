using LorraTec.Utilities;

namespace LorraTec.Database.Entities
{
    /// <summary>
    /// One page or note that a search found. The columns the search queries select fill it, and the
    /// search then attaches its options so the result can be highlighted and opened.
    /// </summary>
    public class SearchResult
    {
        public string Content { get; set; }
        public int PageNo { get; set; }
        public string BookName { get; set; }
        public string MJBN { get; set; }
        public string Language { get; set; }
        public string SearchText { get; set; }
        public SearchOptions SearchOptions { get; set; }
    }
}
