/*
 * A named research collection that notifies bound views when its Name changes. The first read of
 * Items loads the research's items through ResearchItemDAO by ResearchID and keeps them in an
 * observable list, so ResearchID must be set before that read. Rows added to the database later do
 * not appear in the cached list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LorraTec.Database.DAO;

namespace LorraTec.Database.Entities
{
    public class Research : INotifyPropertyChanged
    {
        ResearchDAO researchDAO = new ResearchDAO();
        string name;
        public long ResearchID { get; set; }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        ObservableCollection<ResearchItem> items;
        public IList<ResearchItem> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<ResearchItem>();
                    foreach (var item in new ResearchItemDAO().ReadAll(this.ResearchID))
                    {
                        items.Add(item);
                    }
                }
                return items;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
