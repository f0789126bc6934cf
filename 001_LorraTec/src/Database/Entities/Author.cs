/*
 * An author node in the library tree. The first read of Items loads that author's books through
 * AuthorDAO.GetBooksForAuthor and sets each book's Parent to this author. After that the list is
 * cached and never reloaded, so AuthorID must be set before the first read.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using LorraTec.Database.DAO;

namespace LorraTec.Database.Entities
{
    public class Author : LibraryItem
    {
        public long AuthorID { get; set; }
        
        public override int SortKey { get; set; }
       
        ObservableCollection<LibraryItem> items;
        public override ObservableCollection<LibraryItem> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<LibraryItem>();
                    foreach (var item in new AuthorDAO().GetBooksForAuthor(AuthorID))
                    {
                        item.Parent = this;
                        items.Add(item);
                    }
                }
                return items;
            }
        }

    }
}
