using System.Collections.ObjectModel;
using System.ComponentModel;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;

namespace LorraTec.Utilities
{
    /// <summary>
    /// <code>ResearchListProvider</code> acts as a singleton class providing searches for user.
    /// This is an observable class which can be observed for addition or removal of ,<code>Research</code>
    /// </summary>
    public class ResearchListProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// <code>instance</code> contains an instance of ,<code>ResearchListProvider</code>
        /// </summary>
        private static ResearchListProvider instance;

        /// <summary>
        /// <code>researchDAO</code> contains an instance of <code>ResearchDAO</code> which is used
        /// to operate on database persisted ,<code>Research</code> objects
        /// </summary>
        private ResearchDAO researchDAO;

        /// <summary>
        /// Default constructor of <code>ResearchListProvider</code> instantiates the
        /// <code>ResearchDAO</code> variable
        /// </summary>
        private ResearchListProvider()
        {
            // One ResearchDAO is created per provider and used for every later read.
            this.researchDAO = new ResearchDAO();
        }

        /// <summary>
        /// <code>Instance</code> returns an instance of <code>ResearchListProvider</code>
        /// </summary>
        public static ResearchListProvider Instance
        {
            get
            {
                // Created on first access. Later calls return the same provider.
                if (instance == null)
                {
                    instance = new ResearchListProvider();
                }

                return instance;
            }
        }

        /// <summary>
        /// <value>ResearchList</value> property returns all the persisted ,<code>Research</code> objects
        /// as <code>ObservableCollection</code>
        /// </summary>
        public ObservableCollection<Research> ResearchList
        {
            get
            {
                // Each read loads every Research from the DAO into a new collection. Edits to the
                // returned collection are not saved, and listeners must read this property again
                // after PropertyChanged.
                ObservableCollection<Research> list = new ObservableCollection<Research>();
                foreach (Research research in this.researchDAO.ReadAll())
                {
                    list.Add(research);
                }

                return list;
            }
        }

        /// <summary>
        /// <code>PropertyChanged</code> event is fired whenever there is a change in
        /// <code>ResearchList</code>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// <code>OnPropertyChanged</code> method fires <code>PropertyChanged</code> event
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Null when nothing has subscribed, and then nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
