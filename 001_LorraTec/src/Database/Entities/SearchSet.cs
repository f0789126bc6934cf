/*
 * A named set of books that notifies bound views when its Name changes. Items starts as an empty
 * list and stays empty until FillItems is called. FillItems replaces the list with the set's
 * books, read through SearchSetItemDAO by SearchSetID, so SearchSetID must be set first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LorraTec.Database.DAO;

namespace LorraTec.Database.Entities
{
    public class SearchSet : INotifyPropertyChanged
    {
        SearchSetDAO searchSetDAO = new SearchSetDAO();
        SearchSetItemDAO searchSetItemDAO = new SearchSetItemDAO();
        public SearchSet()
        {
            items = new List<Book>();
            searchSetItemDAO = new SearchSetItemDAO();
        }

        public void FillItems()
        {
            // Replaces the list rather than adding to it, so anyone still holding the previous
            // list no longer sees Items.
            items = searchSetItemDAO.ReadAll(SearchSetID);
        }
        public long SearchSetID { get; set; }
        string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        IList<Book> items;
        public IList<Book> Items
        {
            get { return items; }
            set { items = value; }
        }

        public void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
