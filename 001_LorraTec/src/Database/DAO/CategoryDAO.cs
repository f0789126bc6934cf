using System.Collections.Generic;
using LorraTec.Database.Entities;
using System.Linq;
using Dapper;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace LorraTec.Database.DAO
{
    /// <summary>
    /// Data access for categories. The category list is cached statically and shared by every
    /// instance.
    /// </summary>
    public class CategoryDAO
    {
        private static IList<Category> listOfAllCategories = null;

        #region "Insert Category"

        public void Add(Category category)
        {
            // The insert and last_insert_rowid run on the same connection, so the id returned is
            // the new row's. SortKey is set to that id in memory only; the insert does not write
            // it.
            category.CategoryID = DBHelper.DBConnection.Query<long>("insert into categories (name, parentid) values(@Name, @ParentID); select last_insert_rowid()", category).First();
            category.SortKey = (int)category.CategoryID;
            // ReadAll must have loaded the cache before this; otherwise the list is null here.
            listOfAllCategories.Add(category);
        }

        #endregion

        #region "Update Category"

        public void Update(Category category)
        {
            DBHelper.DBConnection.Execute("update categories SET name=@Name, parentid=@ParentID, sortkey=@SortKey where categoryid=@CategoryID", category);
        }

        #endregion

        #region "Delete Category"

        /// <summary>
        /// Children are deleted first, depth first, so no category is left pointing at a removed
        /// parent. The books in these categories are deleted with them.
        /// </summary>
        public void Delete(long id)
        {
            // Delete all child categories
            foreach (Category cat in GetChildCategories(id))
            {
                Delete(cat.CategoryID);
            }

            DeleteBooksForCategory(id);

            // Delete category
            DBHelper.DBConnection.Execute("delete from categories where categoryid=@id", new { id });

            // The cached instance is looked up by id before removal. An id that is not cached
            // leaves the list unchanged.
            listOfAllCategories.Remove(Read(id));
        }

        private void DeleteBooksForCategory(long id)
        {
            BookDAO bookDAO = new BookDAO();
            foreach (Book b in bookDAO.GetBooksForCategory(id))
            {
                bookDAO.Delete(b);
            }
        }

        #endregion

        #region "Read Category"

        /// <summary>
        /// Reads the category of given ID
        /// </summary>
        /// <param name="id">Category ID</param>
        /// <returns>Category</returns>
        public Category Read(long id)
        {
            return ReadAll().Where(c => c.CategoryID == id).FirstOrDefault();
        }

        /// <summary>
        /// Reads all categories
        /// </summary>
        /// <returns>List of categories</returns>
        public IList<Category> ReadAll()
        {
            if (listOfAllCategories == null)
            {
                listOfAllCategories = DBHelper.DBConnection.Query<Category>("select categoryid, name, parentid, sortkey from categories order by sortkey").ToList<Category>();
            }

            return listOfAllCategories;
        }


        /// <summary>
        /// Reads the direct sub-categories of a category
        /// </summary>
        /// <param name="id">ID of the parent category</param>
        /// <returns>List of child categories</returns>
        public IList<Category> GetChildCategories(long id)
        {
            return ReadAll().Where(c => c.ParentID == id).ToList();
        }

        /// <summary>
        /// read categories downloaded from server
        /// </summary>
        /// <param name="parent">ID of the parent category, 0 for top level</param>
        /// <returns>List of downloaded categories</returns>
        public IList<Category> ReadDownloadCategories(int parent)
        {
            // 0 stands for the top level, which tempcategories stores as a NULL parentid. These
            // reads always go to the database and bypass the cache.
            if (parent == 0)
            {
                return DBHelper.DBConnection.Query<Category>("select * from tempcategories where parentid is null order by sortkey").ToList<Category>();
            }
            else
            {
                return DBHelper.DBConnection.Query<Category>("select * from tempcategories where parentid = @parent order by sortkey", new{parent}).ToList<Category>();
            }
        }

        #endregion
    }
}
