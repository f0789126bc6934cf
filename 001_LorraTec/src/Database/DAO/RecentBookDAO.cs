/*
 * Keeps the recently opened books list in RecentBooks, holding at most one row per MJBN. Add
 * deletes and then inserts, so re-adding a book gives it a higher recentbookid and moves it to the
 * front. ReadTop returns the newest rows by descending ID.
 */
using Dapper;
using LorraTec.Database.Entities;
using System.Collections.Generic;
using System.Linq;

namespace LorraTec.Database.DAO
{
	public class RecentBookDAO
	{
        public void Add(RecentBook recentBook)
		{
            // delete so only one instance of this book will be displayed
            Delete(recentBook);

            recentBook.RecentBookID = DBHelper.DBConnection.Query<long>(
			   @"insert into RecentBooks (MJBN, pageno) values(@MJBN, @PageNo); select last_insert_rowid()", recentBook).First();
		}

		/// <summary>
		/// The ID is kept, so an update changes the stored page but not the book's place in the
		/// list.
		/// </summary>
		public void Update(RecentBook recentBook)
		{
            DBHelper.DBConnection.Execute(
				@"update RecentBooks SET MJBN=@MJBN, pageno=@PageNo where recentbookid=@RecentBookID", recentBook);
		}

        public void Delete(RecentBook recentBook)
        {
            DBHelper.DBConnection.Execute(
                 "delete from RecentBooks where MJBN=@MJBN", recentBook);
        }

        public void Delete(Book book)
        {
            // Removing a book by its MJBN also drops its entry from the recent list.
            DBHelper.DBConnection.Execute(
                 "delete from RecentBooks where MJBN=@MJBN", book);
        }

        public void DeleteAll()
        {
            DBHelper.DBConnection.Execute("delete from RecentBooks");
        }

        public IList<RecentBook> ReadTop(int limit)
		{
			// The limit is formatted straight into the SQL. For example, a limit of 5 returns the
			// five highest recentbookid rows.
			return DBHelper.DBConnection.Query<RecentBook>(
				 string.Format("select recentbookid, MJBN, pageno from RecentBooks order by recentbookid desc limit {0}", limit)).ToList();
		}

        public RecentBook ReadByMJBN(string MJBN)
        {
            return DBHelper.DBConnection.Query<RecentBook>(
                  "select recentbookid, MJBN, pageno from RecentBooks where MJBN=@MJBN", new { MJBN = MJBN }).FirstOrDefault();
        }
	}
}
