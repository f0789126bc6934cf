using System.Collections.ObjectModel;

namespace LorraTec.Database.Entities
{
    /// <summary>
    /// A node of the library tree: a category, an author or a book. Parent is the node it is shown
    /// under, so the tree can be walked upwards.
    /// </summary>
    public abstract class LibraryItem
    {
        public string Name { get; set; }

        public LibraryItem Parent { get; set; }

        public long CategoryID { get; set; }

        public long ParentID { get; set; }

        public abstract int SortKey { get; set; }

        /// <summary>
        /// The children shown under this node.
        /// </summary>
        public abstract ObservableCollection<LibraryItem> Items { get; }

        /// <summary>
        /// Writes the node back to the catalogue. A node that has nothing to store keeps this empty
        /// body.
        /// </summary>
        public virtual void Save()
        {
        }
    }
}
