/*
 * Reads and writes the searchsetitems rows that link a search set to books through MJBN. AddAll
 * inserts a whole set's books in one transaction. ReadAll returns Book objects rather than item
 * rows, and treats id 0 as a request for every book.
 */
using System.Collections.Generic;
using System.Linq;
using LorraTec.Database.Entities;
using Dapper;
using System.Data.SQLite;

namespace LorraTec.Database.DAO
{
    class SearchSetItemDAO
    {
        public void Add(Book book, SearchSet searchSet)
        {
            DBHelper.DBConnection.Execute("insert into searchsetitems (searchsetid, MJBN) values(@SearchSetID, @MJBN);", new { SearchSetID = searchSet.SearchSetID, MJBN = book.MJBN });
        }

        public void AddAll(SearchSet searchSet)
        {
            // The inserts share this transaction and are committed together after the loop. An
            // empty Items list commits an empty transaction.
            SQLiteTransaction transaction = DBHelper.DBConnection.BeginTransaction();
            foreach (Book book in searchSet.Items)
            {
                DBHelper.DBConnection.Execute("insert into searchsetitems (searchsetid, MJBN) values(@SearchSetID, @MJBN);", new { SearchSetID = searchSet.SearchSetID, MJBN = book.MJBN }, transaction);
            }
            transaction.Commit();
        }

        public void Update(SearchSetItem searchSetItem)
        {
            DBHelper.DBConnection.Query("update searchsetitems SET searchsetid=@SearchSetID, MJBN=@MJBN where searchsetitemid=@SearchSetItemID", searchSetItem);
        }

        public SearchSetItem Read(int id)
        {
            // Returns null when no item row has this id.
            return DBHelper.DBConnection.Query<SearchSetItem>("select searchsetitemid, searchsetid, MJBN from searchsetitems where searchsetitemid=@id", new { id }).FirstOrDefault();
        }

        public IList<Book> ReadAll(long id)
        {
            // For id 0 the result is every book ordered by sortkey, and searchsetitems is not
            // read.
            if (id == 0)
            {
                return DBHelper.DBConnection.Query<Book>("select name, categoryid, authorid, sortkey, MJBN, pdf, language from books order by sortkey").ToList();
            }
            else
            {
                // Books are matched to item rows through MJBN without ORDER BY, so the order is
                // unspecified. A book listed twice in the set appears twice.
                return DBHelper.DBConnection.Query<Book>("select b.name, b.pdf, b.sortkey, s.searchsetid, b.MJBN from books b, searchsetitems s where b.MJBN=s.MJBN and s.searchsetid=@id", new { id }).ToList();
            }
        }
    }
}
