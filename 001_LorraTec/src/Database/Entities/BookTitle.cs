/*
 * A node in a book's table-of-contents tree that notifies bound views when its expanded or
 * selected state changes. The first read of Items fetches the node's children from
 * BookTitleCache.GetSub and caches them, giving each child this node as Parent. FindTitle,
 * ExpandAll and CollapseAll recurse through Items, so they load every level they visit. Icon also
 * reads Items, so just displaying a node's icon loads its children.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using LorraTec.Database.DAO;
using LorraTec.Utilities;

namespace LorraTec.Database.Entities
{
   public class BookTitle : INotifyPropertyChanged
    {
        ObservableCollection<BookTitle> items;
        BookTitleDAO bookTitleDAO;
        private bool isExpanded = false;
        private bool isSelected = false;
        public BookTitle()
        {
            bookTitleDAO = new BookTitleDAO();
        }

        public string MJBN { get; set; }
        public long TitleID { get; set; }
        public int SortKey { get; set; }
        public long ParentID { get; set; }
        public BookTitle Parent { get; set; }
        public string Title { get; set; }
        public int PageNo { get; set; }
        public IList<BookTitle> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<BookTitle>();
                    foreach (var item in (BookTitleCache.GetSub(this)))
                    {
                        item.Parent = this;
                        items.Add(item);
                    }
                }
                return items;               
            }
        }

        public string Icon
        {
            get
            {
                // A node with no children shows the book image, and one with children shows the
                // folder image; both paths are relative.
                if (Items.Count == 0)
                {
                    return "..\\Images\\Book.png";
                }
                else
                {
                    return "..\\Images\\Folder.png";
                }
            }
        }


        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Checks all direct children for the given page before searching each child's subtree in
        /// list order, so a match one level down wins over a deeper one. The node's own PageNo is
        /// never compared, and the result is null when no descendant is on that page.
        /// </summary>
        public BookTitle FindTitle(int page)
        {
            var match = Items.OfType<BookTitle>().Where(b => b.PageNo == page).FirstOrDefault();
            if (match != null) return match;
            else
            {
                foreach (var item in Items.OfType<BookTitle>())
                {
                    match = item.FindTitle(page);
                    if (match != null) return match;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets this node's expansion to self and expands every descendant whatever self is; for
        /// example, ExpandAll(false) leaves this node collapsed with its whole subtree open.
        /// </summary>
        public void ExpandAll(bool self = true)
        {
            IsExpanded = self;
            foreach (BookTitle b in Items)
            {
                b.ExpandAll(true);
            }
        }

        /// <summary>
        /// Collapses this node when self is true, and always passes true down, so
        /// CollapseAll(false) keeps this node expanded while collapsing every descendant.
        /// </summary>
        public void CollapseAll(bool self = true)
        {
            IsExpanded = !self;
            foreach (BookTitle b in Items)
            {
                b.CollapseAll(true);
            }
        }

        public override string ToString()
        {
            return Title;
        }

        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
