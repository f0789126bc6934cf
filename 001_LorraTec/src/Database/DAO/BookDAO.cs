using System.Collections.Generic;
using LorraTec.Database.Entities;
using System.Linq;
using Dapper;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using LorraTec.Utilities;
using System;
using System.Data.Common;
using System.Windows;
using LorraTec.Enums;
using System.Windows.Controls;
using System.Text;

namespace LorraTec.Database.DAO
{
    /// <summary>
    /// Data access for books. The catalogue database is reached through DBHelper.DBConnection, and
    /// each book's own SQLite file through DBHelper.BookConnection(MJBN). The list of books is
    /// cached for the whole process.
    /// </summary>
    public class BookDAO
    {
        #region "Cached Items"

        /// <summary>
        /// Static, so every BookDAO instance shares it. It is loaded lazily by AllBooks, and Add
        /// and Delete keep it in step with the books table.
        /// </summary>
        private static IList<Book> listOfAllBooks = null;

        #endregion

        private CategoryDAO categoryDAO;
        private RecentBookDAO recentBookDAO;
        private ResearchDAO researchDAO;
        private AuthorDAO authorDAO;

        #region "Constructor"

        public BookDAO()
        {
            categoryDAO = new CategoryDAO();
            recentBookDAO = new RecentBookDAO();
            researchDAO = new ResearchDAO();
        }

        #endregion

        #region "Insert Book"

        public void Add(Book book)
        {
            // The new row and the cache entry are created from the same object. The book is
            // appended to the end of the cache, not placed by sort key.
            DBHelper.DBConnection.Execute("insert into books (name, categoryid, authorid, MJBN, pdf, language, version, sortkey, info) values(@Name, @CategoryID, @AuthorID, @MJBN, @PDF, @Language, @Version, @SortKey, @Info)", book);

            AllBooks.Add(book);
        }

        /// <summary>
        /// Lists the book under the category, as a books row and cache entry of its own for its MJBN.
        /// </summary>
        public void AddToCategory(Book book, long categoryID)
        {
            Book copy = new Book();
            copy.MJBN = book.MJBN;
            copy.Name = book.Name;
            copy.Version = book.Version;
            copy.PDF = book.PDF;
            copy.Language = book.Language;
            copy.SortKey = book.SortKey;
            copy.AuthorID = book.AuthorID;
            copy.Info = book.Info;
            copy.CategoryID = categoryID;
            Add(copy);
        }

        #endregion

        #region "Update Book"

        /// <summary>
        /// Writes to three places: the author's name in the catalogue, the Info table in the book's
        /// own file (every row, since there is no filter), then the catalogue books row.
        /// </summary>
        public void UpdateInfo(Book book)
        {
            using (SQLiteConnection bookConnection = DBHelper.BookConnection(book.MJBN))
            {
                bookConnection.Open();

                DBHelper.DBConnection.Execute("update authors set name=@Author where authorid=@AuthorID", book);
                bookConnection.Execute("update Info SET name=@Name, pdf=@PDF, author=@Author, language=@Language, info=@Info", book);

                Update(book);
            }
        }

        /// <summary>
        /// imports book from a file
        /// </summary>
        /// <param name="file">path of the book file to be imported</param>
        public void ImportBook(String file)
        {
            Book book = new Book();
            authorDAO = new AuthorDAO();

            using (SQLiteConnection c = DBHelper.DBFileConnection(file, "codeMJB"))
            {
                c.Open();

                IList<Category> categories = c.Query<Category>("select * from category").ToList<Category>();
                // An empty INFO table leaves info null, so the assignments below throw.
                BookInfo info = c.Query<BookInfo>("select * from INFO").FirstOrDefault();

                book.MJBN = info.MJBN;
                book.Version = info.Version;
                book.Name = info.Name;
                book.PDF = info.PDF;
                book.Language = info.Language;
                book.Info = info.Info;
                book.AuthorID = authorDAO.GetIDByName(info.Author);
                book.Author = info.Author;
                book.SortKey = info.SortKey;

                // The MJBN comes from the imported file and is used to build paths for deleting
                // and copying. It must resolve inside the books folder. An MJBN whose "..\"
                // segments lead outside is rejected.
                if (!IsInsideFolder(ApplicationProperties.Instance.BooksFolder, ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb"))
                {
                    throw new InvalidDataException("The book file contains an invalid MJB number.");
                }

                // Clears any earlier copy (row, file and cache entry) but keeps recent and
                // research history. File.Copy below does not overwrite, so it would throw if the
                // old file were still there.
                Delete(book, false);

                File.Copy(file, ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb");

                foreach (Category category in categories)
                {
                    // Each category row holds a path of names separated by ';' or the Arabic '؛'.
                    // For example, "A;B؛C" walks A, then B, then C. Empty segments are dropped.
                    String[] cats = category.Name.Split(new String[] { ";", "؛" }, StringSplitOptions.RemoveEmptyEntries);
                    // The walk starts at parent id 1, so a first-level name is looked up and
                    // created under category 1.
                    long parentID = 1;
                    foreach (String cat in cats)
                    {
                        // LIKE without wildcards compares the whole name. In SQLite it ignores
                        // ASCII case.
                        Category catExists = DBHelper.DBConnection.Query<Category>("select * from categories where name like @Name and parentid=@parentID", new { Name = cat, parentID }).FirstOrDefault();

                        if (catExists != null)
                        {
                            parentID = catExists.CategoryID;
                        }
                        else
                        {
                            // Each missing level is a category of its own, and Add assigns its
                            // new id. The next level is then created under that id.
                            Category newCategory = new Category { Name = cat, ParentID = parentID };
                            categoryDAO.Add(newCategory);

                            parentID = newCategory.CategoryID;
                        }
                    }

                    // This runs once per category row: each row gives a books row and a cache
                    // entry of its own for one MJBN. A file with no category rows adds no book at
                    // all.
                    AddToCategory(book, parentID);
                }

                IList<Note> notes = c.Query<Note>("select * from notes").ToList<Note>();
                // The file's notes replace the catalogue's notes for this MJBN. A file without
                // notes clears them.
                DBHelper.DBConnection.Execute("delete from notes where MJBN=@MJBN", book);
                foreach (Note note in notes)
                {
                    note.MJBN = book.MJBN;
                    DBHelper.DBConnection.Execute("insert into notes (MJBN, Notes, PageNo) values(@MJBN, @Notes, @PageNo)", note);
                }
            }
        }

        /// <summary>
        /// Updates a book
        /// </summary>
        /// <param name="book">Book to be updated</param>
        public void Update(Book book)
        {
            // The row is matched by MJBN, so MJBN itself cannot be changed here. The cache is not
            // touched.
            DBHelper.DBConnection.Execute("update books SET name=@Name, categoryid=@CategoryID, authorid=@AuthorID, sortkey=@SortKey, MJBN=@MJBN, pdf=@PDF, language=@Language, version=@Version, info=@Info where MJBN=@MJBN", book);
        }

        #endregion

        #region "Delete Book"

        /// <summary>
        /// Deletes a book
        /// </summary>
        /// <param name="book">Object of the book to be deleted</param>
        /// <param name="deleteHistory">Must history of the book be deleted</param>
        public void Delete(Book book, bool deleteHistory = true)
        {
            // delete from database
            DBHelper.DBConnection.Execute("delete from books where MJBN=@MJBN", new { book.MJBN });

            // delete data file
            if (IsInsideFolder(ApplicationProperties.Instance.BooksFolder, ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb") &&
                File.Exists(ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb"))
            {
                File.Delete(ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb");
            }

            // delete extra book details from database
            if (deleteHistory)
            {
                recentBookDAO.Delete(book);
                researchDAO.Delete(book);
            }

            RemoveCached(book.MJBN);
        }

        /// <summary>
        /// This function deletes a book including its PDF file
        /// </summary>
        /// <param name="book">Book that is to be deleted along with its pdf</param>
        public void DeleteWithPDF(Book book)
        {
            // delete from database
            DBHelper.DBConnection.Execute("delete from books where MJBN=@MJBN", new { book.MJBN });

            // delete data file
            if (IsInsideFolder(ApplicationProperties.Instance.BooksFolder, ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb") &&
                File.Exists(ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb"))
            {
                File.Delete(ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb");
            }

            // delete pdf file
            if (IsInsideFolder(ApplicationProperties.Instance.PDFFolder, ApplicationProperties.Instance.PDFFolder + book.PDF) &&
                File.Exists(ApplicationProperties.Instance.PDFFolder + book.PDF))
            {
                // The PDF name comes from the book record, so it is checked against the PDF folder
                // the same way as the data file.
                File.Delete(ApplicationProperties.Instance.PDFFolder + book.PDF);
            }

            // delete extra book details from database
            recentBookDAO.Delete(book);
            researchDAO.Delete(book);
            
            RemoveCached(book.MJBN);
        }

        /// <summary>
        /// The cached instances are looked up by MJBN, so removal does not depend on which object
        /// the caller passed. Every match is removed, one for each category the book is listed in.
        /// </summary>
        private void RemoveCached(string MJBN)
        {
            foreach (Book cached in AllBooks.Where(b => b.MJBN == MJBN).ToList())
                AllBooks.Remove(cached);
        }

        /// <summary>
        /// Both paths are made absolute, so ".." segments are resolved before comparing. The
        /// trailing separator keeps a sibling such as "Books2" from passing as inside "Books". The
        /// comparison ignores case. An empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseDir = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes only the TempDownloads row. No file or cache entry is touched.
        /// </summary>
        public void DeleteTemp(Book book)
        {
            // delete from database
            DBHelper.DBConnection.Execute("delete from TempDownloads where MJBN=@MJBN", new { book.MJBN });
        }

        #endregion

        #region "Read Book"

        /// <summary>
        /// cached list of all books for faster access
        /// </summary>
        private IList<Book> AllBooks
        {
            get
            {
                if (listOfAllBooks == null)
                {
                    // Loaded once, ordered by sortkey. Later changes reach the cache only through
                    // Add and Delete.
                    listOfAllBooks = DBHelper.DBConnection.Query<Book>("select MJBN, name, categoryid, authorid, sortkey, MJBN, pdf, language, version, info from books order by sortkey").ToList<Book>();
                }

                return listOfAllBooks;
            }
        }

        /// <summary>
        /// Fetches one particular book
        /// </summary>
        /// <param name="MJBN">MJB Number of the book to be fetched</param>
        /// <returns>Book</returns>
        public Book Read(String MJBN)
        {
            // Exact, case-sensitive match. Returns null when the book is absent.
            return AllBooks.Where(b => b.MJBN == MJBN).FirstOrDefault();
        }

        /// <summary>
        /// Reads all books from the database
        /// </summary>
        /// <returns>IList<Book></returns>
        public IList<Book> ReadAll()
        {
            // This is the live cached list, not a copy. Changing it changes the cache.
            return  AllBooks;
        }

        /// <summary>
        /// Checks if an older version of the book already exists
        /// </summary>
        /// <param name="MJBN">MJB number of the book to be checked</param>
        /// <param name="version">Version to compare against</param>
        /// <returns>True if an older version exists, else false.</returns>
        public Boolean Exists(String MJBN, long version)
        {
            // True only when a book with this MJBN has a version lower than the one given. An
            // equal or newer version, or no book, gives false.
            return AllBooks.Where(b => b.MJBN.Equals(MJBN) && b.Version < version).FirstOrDefault() != null;
        }

        /// <summary>
        /// Fetches all books of a category
        /// </summary>
        /// <param name="id">Category ID</param>
        /// <returns>IList<Book></returns>
        public IList<Book> GetBooksForCategory(long id)
        {
            return AllBooks.Where(b => b.CategoryID == id).ToList();
        }

        /// <summary>
        /// Fetches all books of an author
        /// </summary>
        /// <param name="id">Author ID</param>
        /// <returns>IList<Book></returns>
        public IList<Book> GetBooksForAuthor(long id)
        {
            return AllBooks.Where(b => b.AuthorID == id).ToList();
        }

        /// <summary>
        /// Gets the highest page number of the book's contents
        /// </summary>
        /// <param name="book">Book</param>
        /// <returns>Number of pages of the book</returns>
        public int GetPageCount(Book book)
        {
            using (SQLiteConnection bookConnection = DBHelper.BookConnection(book.MJBN))
            {
                bookConnection.Open();

                SQLiteCommand bookCommand = new SQLiteCommand();
                bookCommand.Connection = bookConnection;
                bookCommand.CommandText = "select max(pageno) from contents";

                // This is the highest page number, not a row count. An empty contents table gives
                // NULL, which Convert.ToInt32 rejects with InvalidCastException.
                int max = Convert.ToInt32(bookCommand.ExecuteScalar());

                bookConnection.Close();

                return max;
            }
        }

        /// <summary>
        /// Reads the content of page for that book
        /// </summary>
        /// <param name="book">Book</param>
        /// <param name="Page">Page number to be read</param>
        /// <returns>content of the page</returns>
        public string ReadPage(Book book, int Page)
        {
            using (SQLiteConnection bookConnection = DBHelper.BookConnection(book.MJBN))
            {
                bookConnection.Open();

                // Null when no row has this page number.
                return bookConnection.Query<String>("select content from contents where pageno=@Page", new { Page }).FirstOrDefault();
            }
        }

        #endregion

        #region "Other Operations"

        /// <summary>
        /// Writes to the book's own file, not to the catalogue notes table that ImportBook fills. A
        /// page number with no row changes nothing and raises no error.
        /// </summary>
        public void UpdateNote(Book book, int Page, string note)
        {
            using (SQLiteConnection bookConnection = DBHelper.BookConnection(book.MJBN))
            {
                bookConnection.Open();
                bookConnection.Execute("update contents SET note=@note where pageno=@Page", new { Page, note });
            }
        }

        /// <summary>
        /// Generates search results for the book
        /// </summary>
        /// <param name="book">Book in which to be searched</param>
        /// <param name="searchOptions">Search Options used for searching</param>
        /// <returns>IList<SearchResult></returns>
        public IList<SearchResult> Search(Book book, SearchOptions searchOptions)
        {
            // These values are bound as parameters and selected back as columns, so each result
            // carries its book's identity.
            Dictionary<string, object> bookSpecific = new Dictionary<string, object>();
            bookSpecific.Add("MJBN", book.MJBN);
            bookSpecific.Add("bookname", book.Name);
            bookSpecific.Add("language", book.Language);

            using (SQLiteConnection bookConnection = DBHelper.BookConnection(book.MJBN))
            {
                bookConnection.Open();

                return bookConnection.Query<SearchResult>(BuildQuery(searchOptions), GetParameters(bookSpecific, searchOptions))
                    .Select(c =>
                                {
                                    c.SearchOptions = searchOptions;
                                    return c;
                                }).ToList();
            }
        }

        private DynamicParameters GetParameters(Dictionary<string, object> param, SearchOptions searchOptions)
        {
            DynamicParameters parameters = new DynamicParameters();

            foreach (KeyValuePair<string, object> bookSpecific in param)
                parameters.Add(bookSpecific.Key, bookSpecific.Value);

            // FullMatch uses the whole text as one substring. OrderMatch joins the words with %,
            // so "a b" becomes "%a%b%" and the words must appear in that order. Other modes bind
            // one Text{i} per word. Without ihrab, diacritics are stripped from the pattern to
            // match the RemoveIhrab(column) side of the query.
            if (searchOptions.SearchMatch == SearchMatch.FullMatch)
            {
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                    parameters.Add("Text", "%" + searchOptions.SearchText + "%");
                else
                    parameters.Add("Text", "%" + MaktabaUtil.RemoveIhrab(searchOptions.SearchText) + "%");
            }
            else if (searchOptions.SearchMatch == SearchMatch.OrderMatch)
            {
                string[] query = searchOptions.SearchText.Split(' ');

                StringBuilder sbQuery = new StringBuilder();
                sbQuery.Append("%");

                for (int i = 0; i < query.Length; i++)
                {
                    sbQuery.Append(query[i]);
                    sbQuery.Append("%");
                }

                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                    parameters.Add("Text", sbQuery.ToString());
                else
                    parameters.Add("Text", MaktabaUtil.RemoveIhrab(sbQuery.ToString()));
            }
            else
            {
                // Split(' ') keeps empty entries. A double space gives a "%%" word that matches
                // every row. These indexes line up with the query builders because both split on a
                // single space.
                string[] query = searchOptions.SearchText.Split(' ');

                for (int i = 0; i < query.Length; i++)
                {
                    if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                        parameters.Add("Text" + i, "%" + query[i] + "%");
                    else
                        parameters.Add("Text" + i, "%" + MaktabaUtil.RemoveIhrab(query[i]) + "%");
                }
            }
            return parameters;
        }

        private string BuildQuery(SearchOptions searchOptions)
        {
            if (searchOptions.SearchCriteria == SearchCriteria.OnlyTitles)
            {
                return QueryForOnlyTitleSearch(searchOptions);
            }
            else if (searchOptions.SearchCriteria == SearchCriteria.CompleteBook)
            {
                return QueryForFullBookSearch(searchOptions);
            }

            return "";
        }

        private string QueryForOnlyTitleSearch(SearchOptions searchOptions)
        {
            string[] query = Regex.Split(searchOptions.SearchText, " ");

            StringBuilder sbQuery = new StringBuilder();

            // Line breaks in the returned text become spaces. Only the exact Environment.NewLine
            // sequence is replaced.
            sbQuery.Append(String.Format("select pageno, replace(title, '{0}', ' ') as content, @MJBN as MJBN, @bookname as bookname, @language as language from titles where", Environment.NewLine));

            if (searchOptions.SearchMatch == SearchMatch.FullMatch ||
                searchOptions.SearchMatch == SearchMatch.OrderMatch)
            {
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    sbQuery.Append(" title like @Text");
                }
                else
                {
                    sbQuery.Append(" RemoveIhrab(title) like @Text");
                }
            }
            else
            {
                // AllWords joins the word conditions with AND. Every other word mode uses OR.
                string strLikeOrAnd = (searchOptions.SearchMatch == SearchMatch.AllWords) ? "AND" : "OR";

                // Every word but the last gets a trailing connector. For three words with OR:
                // "title like @Text0 OR title like @Text1 OR title like @Text2".
                for (int j = 0; j < query.Length - 1; j++)
                {
                    if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                    {
                        sbQuery.Append(String.Format(" title like @Text{0} {1}", j, strLikeOrAnd));
                    }
                    else
                    {
                        sbQuery.Append(String.Format(" RemoveIhrab(title) like @Text{0} {1}", j, strLikeOrAnd));
                    }
                }
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    sbQuery.Append(String.Format(" title like @Text{0}", query.Length - 1));
                }
                else
                {
                    sbQuery.Append(String.Format(" RemoveIhrab(title) like @Text{0}", query.Length - 1));
                }
            }

            return sbQuery.ToString();
        }

        private string QueryForFullBookSearch(SearchOptions searchOptions)
        {
            string[] query = Regex.Split(searchOptions.SearchText, " ");

            StringBuilder sbQuery = new StringBuilder();

            sbQuery.Append(String.Format("select pageno, replace(content, '{0}', ' ') as content, @MJBN as MJBN, @bookname as bookname, @language as language from contents where", Environment.NewLine));

            if (searchOptions.SearchMatch == SearchMatch.FullMatch ||
                searchOptions.SearchMatch == SearchMatch.OrderMatch)
            {
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    sbQuery.Append(" content like @Text");
                }
                else
                {
                    sbQuery.Append(" RemoveIhrab(content) like @Text");
                }
            }
            else
            {
                // Same joining rule as the title search: AND for AllWords, OR otherwise.
                string strLikeOrAnd = (searchOptions.SearchMatch == SearchMatch.AllWords) ? "AND" : "OR";

                for (int j = 0; j < query.Length - 1; j++)
                {
                    if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                    {
                        sbQuery.Append(String.Format(" content like @Text{0} {1}", j, strLikeOrAnd));
                    }
                    else
                    {
                        sbQuery.Append(String.Format(" RemoveIhrab(content) like @Text{0} {1}", j, strLikeOrAnd));
                    }
                }
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    sbQuery.Append(String.Format(" content like @Text{0}", query.Length - 1));
                }
                else
                {
                    sbQuery.Append(String.Format(" RemoveIhrab(content) like @Text{0}", query.Length - 1));
                }
            }
            return sbQuery.ToString();
        }

        #endregion
    }
}
