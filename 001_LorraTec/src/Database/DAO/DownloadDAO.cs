/*
 * Manages the download queue in the downloads table, checked against a list of offered books in
 * TempDownloads. Add, IgnoreDownload and Delete(list) group their writes in one transaction on the
 * shared connection. A row is identified by the pair MJBN and BookType, not by DownloadID. Rows
 * with status IGNORE stay in the table, so they count as already known but are kept out of
 * ReadAll.
 */
using Dapper;
using LorraTec.Database.Entities;
using System.Collections.Generic;
using System.Linq;
using LorraTec.Enums;

namespace LorraTec.Database.DAO
{
	public class DownloadDAO
	{
        public void Add(IList<Download> downloads)
        {
            var transaction = DBHelper.DBConnection.BeginTransaction();
            foreach(var download in downloads)
            {
                // Removes any earlier row for the same MJBN and BookType, so a book and type is
                // listed once and a re-added download restarts as ADD.
                Delete(download);

                download.DownloadStatus = DownloadStatus.ADD;

                // The new rowid becomes DownloadID. The insert passes the transaction so it joins
                // the batch.
                download.DownloadID = DBHelper.DBConnection.Query<long>(
			   @"insert into downloads (MJBN, Version, Name, Category, Action, PDF, Status, BookType, CurrentBytes, TotalBytes)
                    values(@MJBN, @Version, @Name, @Category, @Action, @PDF, @Status, @BookType, @CurrentBytes, @TotalBytes); select last_insert_rowid()", download, transaction).First();
                // SortKey is set only on the object, because the insert leaves out the SortKey
                // column. It reaches the table when Update later writes it.
                download.SortKey = (int)download.DownloadID;
            }

            // Nothing commits until every download in the list is inserted.
            transaction.Commit();
        }

        /// <summary>
        /// Ignored books are kept as rows with status IGNORE. ReadAll then skips them, and the NOT
        /// IN Downloads check keeps them out of GetAvailableBooks.
        /// </summary>
        public void IgnoreDownload(IList<Download> downloads)
        {
            var transaction = DBHelper.DBConnection.BeginTransaction();
            foreach (var download in downloads)
            {
                // Unlike Add, no earlier row for the pair is removed and no ID is read back.
                download.DownloadStatus = DownloadStatus.IGNORE;
                DBHelper.DBConnection.Execute(
                       @"insert into downloads (MJBN, Version, Name, Category, Action, PDF, Status, BookType) 
                        values(@MJBN, @Version, @Name, @Category, @Action, @PDF, @Status, @BookType)", download, transaction);
            }

            transaction.Commit();
        }

        public IList<Download> GetAvailableBooks()
        {
            // A listed book is offered when its Action is 1 and either it is not in Books or it
            // has a newer version than the copy in Books. It must also have no downloads row of
            // any status, ignored ones included. For example, MJBN X at version 3 against Books
            // version 2 is offered, but not if Books holds version 3.
            return DBHelper.DBConnection.Query<Download>(
              @"select t.* from TempDownloads t left outer join Books b on t.MJBN = b.MJBN 
                                            where (b.MJBN is null OR t.Version > b.Version) and t.Action = 1 AND t.MJBN NOT IN (select d.MJBN from Downloads d) 
                                            order by t.Category, t.PDF").ToList();
        }

        public void Update(Download download)
        {
            // The row is matched by MJBN and BookType, so those two fields cannot be changed
            // through this call.
            DBHelper.DBConnection.Execute(
                @"update downloads SET Version=@Version, Name=@Name, Category=@Category, Action=@Action, PDF=@PDF, SortKey=@SortKey, Status=@Status, CurrentBytes=@CurrentBytes, TotalBytes=@TotalBytes where MJBN=@MJBN AND BookType=@BookType", download);
        }

        public void Delete(Download download)
        {
            DBHelper.DBConnection.Execute("delete from downloads where MJBN=@MJBN and BookType=@BookType", download);
        }

        public void Delete(IList<Download> downloads)
        {
            var transaction = DBHelper.DBConnection.BeginTransaction();
            
            foreach (var dl in downloads)
            {
                DBHelper.DBConnection.Execute(
                    @"delete from downloads where MJBN=@MJBN and BookType=@BookType", dl, transaction);
            }

            transaction.Commit();
        }

        public IList<Download> ReadAll()
        {
            // The IGNORE value is formatted into the SQL as its integer. Every other status is
            // returned in SortKey order.
            return DBHelper.DBConnection.Query<Download>(string.Format(
                @"select * from downloads where Status <> {0} order by SortKey", (int)DownloadStatus.IGNORE)).ToList();
        }

        /// <summary>
        /// Removes the book list taken in before, so a new one replaces it.
        /// </summary>
        public void DeleteTempDownloads()
        {
            DBHelper.DBConnection.Execute("delete from TempDownloads");
        }

        public IList<Download> GetIgnoredBooks()
        {
            // This is the mirror of ReadAll and returns only the rows marked IGNORE.
            return DBHelper.DBConnection.Query<Download>(string.Format(
                @"select * from downloads where Status = {0} order by SortKey", (int)DownloadStatus.IGNORE)).ToList();
        }
	}
}
