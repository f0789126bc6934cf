using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lucene.Net.Index;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Dialogs;
using LorraTec.Enums;
using LorraTec.Utilities;

namespace LorraTec.Panels
{
    /// <summary>
    /// Interaction logic for SearchPanel.xaml: the search text and options, the search set, and the
    /// results, which preview their page when selected and open the book on a double click or Enter.
    /// </summary>
    public partial class SearchPanel : UserControl
    {
        #region Constants
        /// <summary>
        /// The stored texts of ApplicationProperties.SearchType.
        /// </summary>
        private const string LiveSearchText = "Live Search";
        private const string IndexedSearchText = "Indexed Search";
        #endregion Constants

        #region Variables
        MainWindow mainWindow;
        SearchHistoryDAO searchHistoryDAO = new SearchHistoryDAO();
        /// <summary>
        /// The LastSearchSet; no items means every book.
        /// </summary>
        SearchSet searchSet;
        #endregion Variables

        #region Constructors
        public SearchPanel()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Puts back the last search text, options and search set.
        /// </summary>
        public void Initialize(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            ApplicationProperties properties = ApplicationProperties.Instance;
            LoadHistory();
            cboSearchText.Text = properties.LastSearchText;
            cboMatch.SelectedIndex = (int)properties.LastSearchMatch;
            cboIhrab.SelectedIndex = (int)properties.LastIhrabMatch;
            cboCriteria.SelectedIndex = (int)properties.LastSearchCriteria;
            cboSearchType.SelectedIndex = properties.SearchType == IndexedSearchText ? 1 : 0;

            LoadSearchSet();
        }

        /// <summary>
        /// Builds the search index over every book.
        /// </summary>
        public void BuildIndex()
        {
            IList<Book> books = new BookDAO().ReadAll().ToList();
            LuceneIndexer indexer = new LuceneIndexer();
            string status = MaktabaUtil.GetString("indexingBook");

            var completed = ProgressDialog.Execute(mainWindow, MaktabaUtil.GetString("buildIndex"), (bw, we) =>
            {
                // Disposing the writer commits the pages indexed so far, also after Cancel.
                using (IndexWriter writer = indexer.CreateIndexWriter())
                {
                    for (int i = 0; i < books.Count; i++)
                    {
                        if (ProgressDialog.ReportWithCancellationCheck(bw, we, i * 100 / books.Count, status, books[i].Name, i + 1, books.Count))
                            return;
                        indexer.CreateIndex(books[i], writer);
                    }
                }
            }, new ProgressDialogSettings(true, true, false));

            if (completed != null && completed.Error != null)
                MessageBox.Show(completed.Error.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Fills the drop down with the search history, keeping the text typed.
        /// </summary>
        private void LoadHistory()
        {
            string text = cboSearchText.Text;
            cboSearchText.ItemsSource = searchHistoryDAO.ReadAll().Select(h => h.History).ToList();
            cboSearchText.Text = text;
        }

        private void LoadSearchSet()
        {
            searchSet = new SearchSetDAO().Read(1);
            btnSearchSet.Content = searchSet.Items.Count == 0
                ? MaktabaUtil.GetString("allBooks")
                : string.Format(MaktabaUtil.GetString("selectedBooks"), searchSet.Items.Count);
        }

        /// <summary>
        /// Searches with the text and options shown, stores them for the next start and lists the
        /// results.
        /// </summary>
        private void RunSearch()
        {
            // Single spaces only: an empty word would match every page.
            string text = string.Join(" ", cboSearchText.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            if (text.Length == 0)
                return;

            SearchOptions options = new SearchOptions
            {
                SearchText = text,
                SearchMatch = (SearchMatch)cboMatch.SelectedIndex,
                IhrabMatch = (IhrabMatch)cboIhrab.SelectedIndex,
                SearchCriteria = (SearchCriteria)cboCriteria.SelectedIndex,
                SearchIN = (SearchIN)cboSearchIN.SelectedIndex,
                SearchType = (SearchType)cboSearchType.SelectedIndex,
                SearchSet = searchSet
            };

            ApplicationProperties properties = ApplicationProperties.Instance;
            properties.LastSearchText = text;
            properties.LastSearchMatch = options.SearchMatch;
            properties.LastIhrabMatch = options.IhrabMatch;
            properties.LastSearchCriteria = options.SearchCriteria;
            properties.SearchType = options.SearchType == SearchType.IndexedSearch ? IndexedSearchText : LiveSearchText;

            if (!searchHistoryDAO.ReadAll().Any(h => h.History == text))
            {
                searchHistoryDAO.Add(new SearchHistory { History = text });
                LoadHistory();
            }

            IList<SearchResult> results;
            try
            {
                if (options.SearchIN == SearchIN.NoteSearch)
                    results = new NoteDAO().Search(options);
                else if (options.SearchType == SearchType.IndexedSearch)
                    results = IndexedSearch(options);
                else
                    results = LiveSearch(options);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (results == null)
                return;
            lbResults.ItemsSource = results;
            txtCount.Text = string.Format(MaktabaUtil.GetString("searchResultCount"), results.Count);
        }

        /// <summary>
        /// Searches each book of the set (every book when it is empty) until MaxSearchResults are
        /// found. After Cancel the results found so far are kept.
        /// </summary>
        private IList<SearchResult> LiveSearch(SearchOptions options)
        {
            BookDAO bookDAO = new BookDAO();
            // The set's items carry only a few columns, so the cached books stand in for them. A
            // book listed in several categories is searched once.
            IList<Book> books = (searchSet.Items.Count == 0
                ? bookDAO.ReadAll()
                : searchSet.Items.Select(b => bookDAO.Read(b.MJBN)).Where(b => b != null))
                .GroupBy(b => b.MJBN).Select(g => g.First()).ToList();
            int max = ApplicationProperties.Instance.MaxSearchResults;
            string status = MaktabaUtil.GetString("searchingBook");
            List<SearchResult> results = new List<SearchResult>();

            var completed = ProgressDialog.Execute(mainWindow, MaktabaUtil.GetString("search"), (bw, we) =>
            {
                for (int i = 0; i < books.Count && results.Count < max; i++)
                {
                    if (ProgressDialog.ReportWithCancellationCheck(bw, we, i * 100 / books.Count, status, books[i].Name, i + 1, books.Count))
                        return;
                    results.AddRange(books[i].Search(options));
                }
            }, new ProgressDialogSettings(true, true, false));

            if (completed != null && completed.Error != null)
                throw completed.Error;
            if (results.Count > max)
                results.RemoveRange(max, results.Count - max);
            return results;
        }

        /// <summary>
        /// Searches the index, offering to build it first when there is none. Null when there is
        /// still no index.
        /// </summary>
        private IList<SearchResult> IndexedSearch(SearchOptions options)
        {
            if (!LuceneIndexer.IndexExists())
            {
                if (MessageBox.Show(MaktabaUtil.GetString("buildIndexMsg"), MaktabaUtil.GetString("information"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return null;
                BuildIndex();
                if (!LuceneIndexer.IndexExists())
                    return null;
            }
            return new LuceneIndexer().GeneralSearch(options);
        }

        /// <summary>
        /// Opens the selected result's book at its page, or only previews it, the words highlighted.
        /// </summary>
        private void ShowResult(bool open)
        {
            SearchResult result = lbResults.SelectedItem as SearchResult;
            Book book = result == null ? null : new BookDAO().Read(result.MJBN);
            if (book != null && open)
                mainWindow.OpenBook(book, result.PageNo, result.SearchOptions);
            else if (book != null)
                mainWindow.ShowPreview(book, result.PageNo, result.SearchOptions);
        }
        #endregion Methods

        #region Events
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            RunSearch();
        }

        private void cboSearchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                RunSearch();
        }

        /// <summary>
        /// Read again on each opening, so a history cleared in the settings is gone here too.
        /// </summary>
        private void cboSearchText_DropDownOpened(object sender, EventArgs e)
        {
            LoadHistory();
        }

        private void SearchSet_Click(object sender, RoutedEventArgs e)
        {
            SearchSetDialog dialog = new SearchSetDialog(SearchSetDialogMode.Selection);
            dialog.Owner = Window.GetWindow(this);
            if (dialog.ShowDialog() == true)
                LoadSearchSet();
        }

        private void SaveSearchSet_Click(object sender, RoutedEventArgs e)
        {
            SearchSetDialog dialog = new SearchSetDialog(SearchSetDialogMode.Save);
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        private void lbResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowResult(false);
        }

        private void Result_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowResult(true);
        }

        private void Result_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                ShowResult(true);
        }
        #endregion Events
    }
}
