/*
 * A category node in the library tree. Items is built on first use by Refresh, which lists child
 * categories first and then books, and sets each one's Parent to this category. Books and
 * ChildCategories query the database on every access. Save adds the category when it has no
 * positive ID and updates it otherwise.
 */
using LorraTec.Database.DAO;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LorraTec.Database.Entities
{
	public class Category : LibraryItem
	{
        ObservableCollection<LibraryItem> items;
        CategoryDAO categoryDAO;

		public Category()
		{
			categoryDAO = new CategoryDAO();
		}

        public override int SortKey { get; set; }

        public override ObservableCollection<LibraryItem> Items { 
            get { 
                if (items == null) 
                { 
                    // The list is built on first access. Later gets return the same collection
                    // until Refresh runs again.
                    Refresh();
                }

                return items; 
            } 
        }

        public void Refresh()
        {
            if (items == null)
                items = new ObservableCollection<LibraryItem>();

            // Clearing and refilling the same instance keeps any binding to Items attached.
            items.Clear();

            foreach (var child in this.ChildCategories)
            {
                child.Parent = this;
                items.Add(child);
            }

            foreach (var book in this.Books)
            {
                book.Parent = this;
                items.Add(book);
            }
        }

        public IList<Book> Books
        {
            get
            {
                // Each access creates a BookDAO and runs a new query, so the result reflects the
                // current rows.
                return new BookDAO().GetBooksForCategory(this.CategoryID);
            }
        }

        public override void Save()
		{
            // A CategoryID of zero or below means the row does not exist yet, so Add inserts it.
            if (this.CategoryID > 0)
            {
                categoryDAO.Update(this);
            }
            else
            {
                categoryDAO.Add(this);
            }
		}

		public IList<Category> ChildCategories
		{
			get
			{
				var childCategories = categoryDAO.GetChildCategories(CategoryID);
                foreach (var child in childCategories)
					child.Parent = this;
				return childCategories;
			}
		}
	}
}
