/*
 * Lets the user pick one book from the full list, narrowed by a text filter on name, author or
 * category. All books are read once into a collection view, and the filter is applied by replacing
 * that view's predicate when the user presses Return in the filter box or clicks refresh. Each
 * filtering updates a "shown of total" summary and stores the filter text in a static field, so
 * the next dialog opens with the same text. Confirming through the OK command, Return or a
 * double-click stores the selected row in SelectedBook and closes with a true dialog result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Utilities;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for FindBookDialog.xaml
    /// </summary>
    public partial class FindBookDialog : Window
    {
        private ICollectionView bookCollectionView;
        /// <summary>
        /// Static, so the last filter text outlives this window; the constructor only puts it back
        /// in the box, and it takes effect once FilterItems runs.
        /// </summary>
        private static string filterText = "";
        private Book selectedBook;

        public FindBookDialog()
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);
            
            bookCollectionView = CollectionViewSource.GetDefaultView(new BookDAO().ReadAll());
            lvBooks.ItemsSource = bookCollectionView;
            txtFilter.Text = filterText;
            txtFilter.Focus();
            SetSummary();
        }

        protected void lvBooksRow_MouseDoubleClick(object sender, MouseButtonEventArgs e) { OKAction(); }

        #region Event handlers

        private void FilterItems()
        {
            if (string.IsNullOrEmpty(txtFilter.Text))
            {
                bookCollectionView.Filter = null;
                SetSummary();
            }
            else
            {
                // The predicate lowercases both sides for a case-insensitive substring match.
                // Index 0 matches by name, 1 by author and 2 by category name, and any other index
                // matches nothing; for example, "war" with index 1 keeps books whose author
                // contains "war".
                bookCollectionView.Filter = item =>
                {
                    Book book = item as Book;
                    if (book == null) return false;
                    switch (cboFilter.SelectedIndex)
                    {
                        case 0: return book.Name.ToLower().Contains(txtFilter.Text.ToLower());
                        case 1: return book.Author.ToLower().Contains(txtFilter.Text.ToLower());
                        case 2: return book.Category.Name.ToLower().Contains(txtFilter.Text.ToLower());
                    }
                    return false;
                };
                SetSummary();
            }
        }

        private void SetSummary()
        {
            int totalCount = 0;
            // Both collections are counted by enumeration: the source gives the total and the view
            // gives the rows that pass the filter. With 120 books and 7 matches, the status format
            // receives 7 and 120.
            foreach (object item in bookCollectionView.SourceCollection) totalCount++;
            int filteredCount = 0;
            foreach (object item in bookCollectionView) filteredCount++;
            filterText = txtFilter.Text;
            txtBlockFilter.Text = string.Format(MaktabaUtil.GetString("filterStatus"), filteredCount, totalCount);
            txtBlockFilter.Visibility = Visibility.Visible;

        }

        #endregion

        #region Execution Routines

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps the OK command disabled until a row is selected.
            e.CanExecute = lvBooks.SelectedIndex > -1;
            e.Handled = true;
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e) { OKAction(); }

        private void OKAction()
        {
            // The cast yields null if the selected value is not a Book.
            selectedBook = lvBooks.SelectedValue as Book;
            DialogResult = true;
            Close();
        }

        #endregion

        #region Public methods

        public Book SelectedBook
        {
            get { return selectedBook; }
            set { selectedBook = value; }
        }
        #endregion

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            FilterItems();
        }

        private void txtFilter_KeyUp(object sender, KeyEventArgs e)
        {
            
            if (e.Key == Key.Return) 
                FilterItems();
        }

        private void lvBooks_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && lvBooks.SelectedIndex > -1)
                OKAction();
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag is bound to the book's MJBN, which the preview reads the book by.
            var preview = new BookPreview((sender as Button).Tag as string);
            // Opens the preview modally, centred over the window that contains this dialog.
            preview.Owner = Window.GetWindow(this);
            preview.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            preview.ShowDialog();
        }
    }
}
