/*
 * One entry in the list of recently opened books: a book's MJBN and the page last viewed. The Book
 * is read through BookDAO on first access and cached. Name, Thumbnail, Author and ToString all
 * read through it, so any of them triggers that load, and they throw if the read returns null.
 */
using System.Windows.Media.Imaging;
using LorraTec.Database.DAO;

namespace LorraTec.Database.Entities
{
    public class RecentBook
    {

        Book book;
        BookDAO bookDAO;
        public RecentBook()
        {
            bookDAO = new BookDAO();
        }

        public long RecentBookID { get; set; }
        public string MJBN { get; set; }
        public int PageNo { get; set; }

        public Book Book
        {
            get
            {
                if (book == null)
                {
                    book = bookDAO.Read(MJBN);
                }
                return book;
            }
        }

        public string Name
        {
            get { return Book.Name; }
        }

        public BitmapImage Thumbnail
        {
            get { return Book.Thumbnail; }
        }

        public string Author
        {
            get { return Book.Author; }
        }

        public override string ToString()
        {
            return Book.Name;
        }
    }
}
