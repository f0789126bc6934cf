/*
 * Manages named search sets in searchsets, together with their book lists in searchsetitems. Add
 * writes only the name and id. Item rows are written by Update or RefreshItems, which delete all
 * of a set's item rows and then insert the current Items through SearchSetItemDAO.AddAll. Read and
 * ReadAll call FillItems on each set they load.
 */
using System.Collections.Generic;
using System.Linq;
using LorraTec.Database.Entities;
using Dapper;

namespace LorraTec.Database.DAO
{
    class SearchSetDAO
    {
        public void Add(SearchSet searchSet)
        {
            searchSet.SearchSetID = DBHelper.DBConnection.Query<long>("insert into searchsets (name) values(@Name); select last_insert_rowid()", searchSet).First();
        }

        /// <summary>
        /// Inserts every book in searchSet.Items as a new item row; this does not remove existing
        /// item rows.
        /// </summary>
        private void AddItems(SearchSet searchSet)
        {
            new SearchSetItemDAO().AddAll(searchSet);
        }

        public void Update(SearchSet searchSet)
        {
            DBHelper.DBConnection.Execute("update searchsets set name=@Name where searchsetid=@SearchSetID", searchSet);
            RefreshItems(searchSet);
        }

        public void Delete(SearchSet searchSet)
        {
            // Item rows are deleted before the set row they refer to.
            DBHelper.DBConnection.Execute("delete from searchsetitems where searchsetid=@id", new { id = searchSet.SearchSetID });
            DBHelper.DBConnection.Execute("delete from searchsets where searchsetid=@id", new { id = searchSet.SearchSetID });
        }

        public void RefreshItems(SearchSet searchSet)
        {
            // The delete must come before AddItems, so that the set ends with exactly the current
            // Items and no leftover rows.
            DBHelper.DBConnection.Execute("delete from searchsetitems where searchsetid=@id", new { id = searchSet.SearchSetID });
            AddItems(searchSet);
        }

        public SearchSet Read(int id)
        {
            SearchSet searchSet = DBHelper.DBConnection.Query<SearchSet>("select searchsetid, name from searchsets where searchsetid=@id", new { id }).FirstOrDefault();
            searchSet.FillItems();
            return searchSet;
        }

        public IList<SearchSet> ReadAll()
        {
            // Sets with searchsetid 1 or lower are not returned.
            IList<SearchSet> searchSets = DBHelper.DBConnection.Query<SearchSet>("select searchsetid, name from searchsets where searchsetid > 1").ToList();
            foreach(SearchSet ss in searchSets){
                ss.FillItems();
            }
            return searchSets;
        }
    }
}
