/*
 * Lists the recently opened books and opens one when it is clicked. The list is bound to the
 * collection passed in, so changes to that ObservableCollection appear in the list directly.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using LorraTec.Database.Entities;
using LorraTec.Utilities;

namespace LorraTec.Dockables
{
    /// <summary>
    /// Interaction logic for StartPage.xaml
    /// </summary>
    public partial class StartPage : Viewer
    {
        #region Variables
        ObservableCollection<RecentBook> recentBooks;
        #endregion Variables

        #region Constructors
        public StartPage(MainWindow mainWindow, ObservableCollection<RecentBook> recentBooks)
        {
            InitializeComponent();

            this.mainWindow = mainWindow;
            this.recentBooks = recentBooks;
            lvRecentBooks.ItemsSource = recentBooks;

            MaktabaUtil.InitLanguage(this.Resources);
        }
        #endregion Constructors

        #region Events
        private void OnBook_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each item's Border carries the book's MJBN in its Tag; the first recent entry with
            // that MJBN is opened at its stored page with no search options.
            string MJBN = (sender as Border).Tag as string;
            
            RecentBook recent = (from b in recentBooks
                             where b.MJBN == MJBN
                             select b).FirstOrDefault();
            mainWindow.OpenBook(recent.Book, recent.PageNo, null);
        }
        #endregion Events
    }
}
