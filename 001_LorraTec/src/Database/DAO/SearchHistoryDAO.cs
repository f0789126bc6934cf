using System.Collections.Generic;
using System.Linq;
using LorraTec.Database.Entities;
using Dapper;

namespace LorraTec.Database.DAO
{
    public class SearchHistoryDAO
    {
        public void Add(SearchHistory searchHistory)
        {
            // The insert and last_insert_rowid() run in one command, so the returned value is this
            // row's id.
            searchHistory.SearchHistoryID = DBHelper.DBConnection.Query<long>("insert into SearchHistory (history) values(@History); select last_insert_rowid()", searchHistory).First();
        }

        public IList<SearchHistory> Where(string where)
        {
            // The argument is placed verbatim after "where", so the caller must pass a complete
            // SQL condition. Results use the same descending order as ReadAll.
            return DBHelper.DBConnection.Query<SearchHistory>(string.Format("select searchhistoryid, history from SearchHistory where {0} order by searchhistoryid desc", where)).ToList();
        }

        public IList<SearchHistory> ReadAll()
        {
            return DBHelper.DBConnection.Query<SearchHistory>("select searchhistoryid, history from SearchHistory order by searchhistoryid desc").ToList();
        }

        public void Update(SearchHistory searchHistory)
        {
            DBHelper.DBConnection.Execute("update SearchHistory SET history=@History where searchhistoryid=@SearchHistoryID", searchHistory);
        }

        public void Delete(SearchHistory searchHistory)
        {
            DBHelper.DBConnection.Execute("delete from SearchHistory where searchhistoryid=@SearchHistoryID", searchHistory);
        }

        public void DeleteAll()
        {
            // This has no where clause, so it removes every history row.
            DBHelper.DBConnection.Execute("delete from SearchHistory");
        }
    }
}
