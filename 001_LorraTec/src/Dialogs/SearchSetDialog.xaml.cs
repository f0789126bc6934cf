/*
 * The dialog lists each book once and lets the user pick books by clicking, by the all box or by
 * choosing a saved set; OK then writes the picked books either over set 1 or into a newly added
 * named set. The constructor fills the books field and the list before calling CheckBooks, because
 * CheckBooks selects list entries from that field by MJBN. The saved-set combo and the all box
 * only change which list entries are selected, so the list selection is the single state OK reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Enums;
using LorraTec.Utilities;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for SearchSetDialog.xaml. Selection: the checked books, or a saved set,
    /// become the LastSearchSet (SearchSetID 1), which the search uses; a saved set can be deleted.
    /// Save: the checked books are kept as a new named set. Both start with the LastSearchSet's
    /// books checked.
    /// </summary>
    public partial class SearchSetDialog : Window
    {
        #region Variables
        private SearchSetDialogMode mode;
        private SearchSetDAO searchSetDAO = new SearchSetDAO();
        private IList<Book> books;
        #endregion Variables

        #region Constructors
        public SearchSetDialog(SearchSetDialogMode mode)
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);

            this.mode = mode;
            // A book listed in several categories is listed, and stored, once.
            books = new SearchSetItemDAO().ReadAll(0).GroupBy(b => b.MJBN).Select(g => g.First()).ToList();
            lbBooks.ItemsSource = books;

            if (mode == SearchSetDialogMode.Save)
            {
                this.Title = MaktabaUtil.GetString("saveSearchSet");
                gridSavedSets.Visibility = Visibility.Collapsed;
            }
            else
            {
                cboSets.ItemsSource = searchSetDAO.ReadAll();
            }
            // This runs in both modes after ItemsSource is set, so a new named set starts from the
            // books last chosen for searching.
            CheckBooks(searchSetDAO.Read(1).Items);
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Checks the books of the list that are among items; no items checks every book.
        /// </summary>
        private void CheckBooks(IList<Book> items)
        {
            if (items.Count == 0)
            {
                lbBooks.SelectAll();
                return;
            }
            // Matching by MJBN does not depend on the set's Book objects being the same instances
            // as the entries in books.
            HashSet<string> MJBNs = new HashSet<string>(items.Select(b => b.MJBN));
            // Clearing first drops whatever an earlier chosen set, or the all box, had selected.
            lbBooks.UnselectAll();
            foreach (Book book in books.Where(b => MJBNs.Contains(b.MJBN)))
            {
                lbBooks.SelectedItems.Add(book);
            }
        }
        #endregion Methods

        #region Events
        private void chkAll_Click(object sender, RoutedEventArgs e)
        {
            if (chkAll.IsChecked == true)
                lbBooks.SelectAll();
            else
                lbBooks.UnselectAll();
        }

        private void lbBooks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This keeps the all box in step with clicks on single books; with an empty list it
            // stays unchecked rather than showing checked because 0 equals 0.
            chkAll.IsChecked = books.Count > 0 && lbBooks.SelectedItems.Count == books.Count;
        }

        private void cboSets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SearchSet searchSet = cboSets.SelectedItem as SearchSet;
            if (searchSet != null)
                CheckBooks(searchSet.Items);
        }

        private void DeleteSet_Click(object sender, RoutedEventArgs e)
        {
            SearchSet searchSet = cboSets.SelectedItem as SearchSet;
            if (searchSet == null)
                return;
            if (MessageBox.Show(string.Format(MaktabaUtil.GetString("deleteSearchSetMsg"), searchSet.Name), MaktabaUtil.GetString("information"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            searchSetDAO.Delete(searchSet);
            // Reloading the combo removes the deleted set from the choices; the books checked in
            // the list are left as they were.
            cboSets.ItemsSource = searchSetDAO.ReadAll();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            IList<Book> checkedBooks = lbBooks.SelectedItems.Cast<Book>().ToList();

            if (mode == SearchSetDialogMode.Selection)
            {
                // Every book checked, or none, is stored as the empty set: all books.
                SearchSet lastSearchSet = new SearchSet { SearchSetID = 1, Name = "LastSearchSet" };
                // Example: with 10 books listed and 3 checked, those 3 are stored; with all 10
                // checked, Items keeps the new SearchSet's own value.
                if (checkedBooks.Count < books.Count)
                    lastSearchSet.Items = checkedBooks;
                // Set 1 is not added: it is built anew with ID 1 and only its items are written.
                searchSetDAO.RefreshItems(lastSearchSet);
            }
            else
            {
                InputDialog input = new InputDialog(MaktabaUtil.GetString("saveSearchSet"), MaktabaUtil.GetString("searchSetName"), "");
                input.Owner = this;
                // Cancelling or a blank name returns without setting DialogResult, so this dialog
                // stays open.
                if (input.ShowDialog() != true || input.InputText.Trim().Length == 0)
                    return;
                SearchSet searchSet = new SearchSet { Name = input.InputText.Trim(), Items = checkedBooks };
                // Add runs first, then RefreshItems writes the checked books for the added set.
                searchSetDAO.Add(searchSet);
                searchSetDAO.RefreshItems(searchSet);
            }
            // Setting DialogResult closes the dialog and makes its ShowDialog return true.
            this.DialogResult = true;
        }
        #endregion Events
    }
}
