using System.Collections.Generic;
using System.Linq;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;

namespace LorraTec.Utilities
{
    /// <summary>
    /// Holds each book's titles, read once per book, so a titles tree does not open the book file
    /// for every node.
    /// </summary>
    public static class BookTitleCache
    {
        private static Dictionary<string, IList<BookTitle>> titles = new Dictionary<string, IList<BookTitle>>();

        /// <summary>
        /// The children of a title in SortKey order. A book's top-level titles are the children of
        /// TitleID 0.
        /// </summary>
        public static IList<BookTitle> GetSub(BookTitle parent)
        {
            IList<BookTitle> bookTitles;
            if (!titles.TryGetValue(parent.MJBN, out bookTitles))
            {
                bookTitles = new BookTitleDAO().ReadAll(parent.MJBN);
                titles.Add(parent.MJBN, bookTitles);
            }
            return bookTitles.Where(t => t.ParentID == parent.TitleID).OrderBy(t => t.SortKey).ToList();
        }

        /// <summary>
        /// Forgets a book's titles, so the next read takes them from the book again.
        /// </summary>
        public static void Remove(string MJBN)
        {
            titles.Remove(MJBN);
        }
    }
}
