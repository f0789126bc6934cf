using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Dialogs;
using LorraTec.Dockables;
using LorraTec.Enums;
using LorraTec.Utilities;

namespace LorraTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the library tree, the open book's titles and the
    /// document area with the start page and the book viewers.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Variables
        private const int RecentBooksCount = 12;
        RecentBookDAO recentBookDAO;
        ObservableCollection<RecentBook> recentBooks;
        StartPage startPage;
        /// <summary>
        /// The hidden root whose children are the titles shown in the titles tree.
        /// </summary>
        BookTitle titlesRoot;
        PreviewPage previewPage;
        #endregion Variables

        #region Constructors
        public MainWindow()
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);

            recentBookDAO = new RecentBookDAO();
            recentBooks = new ObservableCollection<RecentBook>();
            RefreshRecentBooks();

            LoadLibrary();
            searchPanel.Initialize(this);
            researchPanel.Initialize(this);
            downloadsPanel.Initialize(this);

            startPage = new StartPage(this, recentBooks);
            documents.Items.Add(startPage);
            documents.SelectedItem = startPage;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The viewer of the selected document, or null when the selected document shows no book.
        /// </summary>
        private MJDocumentViewer ActiveViewer
        {
            get { return documents.SelectedItem as MJDocumentViewer; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Fills the library tree with the children of the root category.
        /// </summary>
        private void LoadLibrary()
        {
            tvLibrary.ItemsSource = new CategoryDAO().Read(1).Items;
        }

        /// <summary>
        /// Reads every category's children again. The categories are cached instances, so the tree
        /// shows the change.
        /// </summary>
        public void RefreshLibrary()
        {
            foreach (Category category in new CategoryDAO().ReadAll().ToList())
            {
                category.Refresh();
            }
        }

        private void RefreshRecentBooks()
        {
            recentBooks.Clear();
            foreach (RecentBook recent in recentBookDAO.ReadTop(RecentBooksCount))
            {
                recentBooks.Add(recent);
            }
        }

        /// <summary>
        /// Shows the titles of the book in the titles tree.
        /// </summary>
        private void ShowTitles(Book book)
        {
            titlesRoot = new BookTitle { MJBN = book.MJBN, TitleID = 0 };
            tvTitles.ItemsSource = titlesRoot.Items;
        }

        /// <summary>
        /// Opens the book at the page in the viewer the settings choose, or brings its open viewer
        /// forward. The words of searchOptions are highlighted when it is given.
        /// </summary>
        public void OpenBook(Book book, int page, SearchOptions searchOptions)
        {
            MJDocumentViewer viewer = documents.Items.OfType<MJDocumentViewer>().Where(v => v.Book.MJBN == book.MJBN).FirstOrDefault();
            if (viewer == null)
            {
                viewer = CreateViewer(book, page);
                if (viewer == null)
                    return;
                documents.Items.Add(viewer);
            }
            documents.SelectedItem = viewer;
            // Setting the page loads it.
            viewer.CurrentPage = page;

            BookViewer bookViewer = viewer as BookViewer;
            if (bookViewer != null)
                bookViewer.HighlightWords(searchOptions);
        }

        /// <summary>
        /// Creates the viewer for a book that is not open yet. Null means the book is not shown
        /// here: its PDF went to the system's program, or the user chose to download or close.
        /// </summary>
        private MJDocumentViewer CreateViewer(Book book, int page)
        {
            if (ApplicationProperties.Instance.DefaultBookViewer == BookViewerItemSource.PDFViewer)
            {
                string pdfFile = ApplicationProperties.Instance.PDFFolder + book.PDF;
                if (File.Exists(pdfFile))
                {
                    if (ApplicationProperties.Instance.DefaultPDFViewer == PDFViewerItemSource.InternalViewer)
                        return new PDFViewer(book, this, page);

                    Process.Start(Path.GetFullPath(pdfFile));
                    return null;
                }

                ChangeViewerMsgDialog dialog = new ChangeViewerMsgDialog();
                dialog.Owner = this;
                // Only Open Unicode Viewer and Download confirm the dialog.
                if (dialog.ShowDialog() != true)
                    return null;

                if (dialog.ViewerDialogResult == ViewerDialogResult.Download)
                {
                    Download download = new Download();
                    download.MJBN = book.MJBN;
                    download.Name = book.Name;
                    download.Version = (int)book.Version;
                    download.Category = book.Category == null ? "" : book.Category.Name;
                    download.PDF = book.PDF;
                    download.BookType = 2;
                    IList<Download> pdfDownloads = new List<Download> { download };
                    new DownloadDAO().Add(pdfDownloads);
                    AddDownload(pdfDownloads);
                    return null;
                }

                if (dialog.MakeUnicodeDefault)
                    ApplicationProperties.Instance.DefaultBookViewer = BookViewerItemSource.UnicodeViewer;
            }
            return new BookViewer(book, this, page);
        }

        /// <summary>
        /// Selects the title of the page in the titles tree, with its parents expanded, when the
        /// tree shows that book.
        /// </summary>
        public void SelectTitle(string MJBN, int page)
        {
            if (titlesRoot == null || titlesRoot.MJBN != MJBN)
                return;

            BookTitle title = titlesRoot.FindTitle(page);
            if (title == null)
                return;

            for (BookTitle parent = title.Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }
            title.IsSelected = true;
        }

        /// <summary>
        /// Keeps the closed book and its page at the top of the recent books.
        /// </summary>
        public void BookViewerClosed(string MJBN, int page)
        {
            recentBookDAO.Add(new RecentBook { MJBN = MJBN, PageNo = page });
            RefreshRecentBooks();
        }

        /// <summary>
        /// Stores the item in the research and shows it among the research's items.
        /// </summary>
        public void AddNewResearchItem(ResearchItem item, Research research)
        {
            item.ResearchID = research.ResearchID;
            new ResearchItemDAO().Add(item);
            research.Items.Add(item);
            researchPanel.ItemAdded(item);
        }

        /// <summary>
        /// Puts the downloads into the download queue, which starts them.
        /// </summary>
        public void AddDownload(IList<Download> downloads)
        {
            downloadsPanel.AddDownload(downloads);
        }

        /// <summary>
        /// Shows the page in the preview document, the words of searchOptions highlighted.
        /// </summary>
        public void ShowPreview(Book book, int page, SearchOptions searchOptions)
        {
            if (previewPage == null)
            {
                previewPage = new PreviewPage(this);
                previewPage.Title = MaktabaUtil.GetString("preview");
            }
            if (!documents.Items.Contains(previewPage))
                documents.Items.Add(previewPage);
            documents.SelectedItem = previewPage;
            previewPage.Preview(book, page, searchOptions);
            previewPage.HighlightWords(searchOptions);
        }
        #endregion Methods

        #region Events
        /// <summary>
        /// The checks for new books and for a new program version run once the window shows.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (ApplicationProperties.Instance.CheckForLiveUpdate)
                downloadsPanel.CheckBookUpdates(false);
        }

        private void BuildIndex_Click(object sender, RoutedEventArgs e)
        {
            searchPanel.BuildIndex();
        }

        private void CheckBookUpdates_Click(object sender, RoutedEventArgs e)
        {
            downloadsPanel.CheckBookUpdates(true);
        }

        private void IgnoredBooks_Click(object sender, RoutedEventArgs e)
        {
            downloadsPanel.ShowIgnoredBooks();
        }

        private void CheckProgramUpdate_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing each viewer stores its book and page among the recent books.
            foreach (MJDocumentViewer viewer in documents.Items.OfType<MJDocumentViewer>().ToList())
            {
                viewer.Close();
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void StartPage_Click(object sender, RoutedEventArgs e)
        {
            if (!documents.Items.Contains(startPage))
                documents.Items.Insert(0, startPage);
            documents.SelectedItem = startPage;
        }

        private void documents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of lists inside the documents bubble up here too.
            if (e.OriginalSource != documents)
                return;

            if (ActiveViewer != null)
            {
                ShowTitles(ActiveViewer.Book);
                SelectTitle(ActiveViewer.Book.MJBN, ActiveViewer.CurrentPage);
            }
            else if (!documents.Items.OfType<MJDocumentViewer>().Any())
            {
                titlesRoot = null;
                tvTitles.ItemsSource = null;
            }
        }

        private void tvLibrary_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Book book = tvLibrary.SelectedItem as Book;
            if (book == null)
                return;

            // A book read before opens where it was left.
            RecentBook recent = recentBookDAO.ReadByMJBN(book.MJBN);
            OpenBook(book, recent == null ? 1 : recent.PageNo, null);
        }

        private void tvTitles_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            BookTitle title = e.NewValue as BookTitle;
            if (title != null && ActiveViewer != null && ActiveViewer.CurrentPage != title.PageNo)
                ActiveViewer.CurrentPage = title.PageNo;
        }

        /// <summary>
        /// Shows or hides the ihrab and loads the open pages again.
        /// </summary>
        private void ShowIhrab_Click(object sender, RoutedEventArgs e)
        {
            ApplicationProperties.ShowIhrab = mnuShowIhrab.IsChecked;
            foreach (BookViewer viewer in documents.Items.OfType<BookViewer>())
            {
                viewer.CurrentPage = viewer.CurrentPage;
            }
        }

        private void PreviousPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ActiveViewer != null && ActiveViewer.CurrentPage > 1;
        }

        private void NextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ActiveViewer != null && ActiveViewer.CurrentPage < ActiveViewer.PageCount;
        }

        private void GoToPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ActiveViewer != null;
        }

        private void FirstPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveViewer.FirstPage();
        }

        private void PreviousPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveViewer.PreviousPage();
        }

        private void NextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveViewer.NextPage();
        }

        private void LastPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ActiveViewer.LastPage();
        }

        private void GoToPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int page;
            if (int.TryParse(txtPage.Text, out page) && page >= 1 && page <= ActiveViewer.PageCount)
                ActiveViewer.CurrentPage = page;
        }

        private void CloseDocument_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = documents.SelectedItem != null;
        }

        private void CloseDocument_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (documents.SelectedItem as Viewer).Close();
        }
        #endregion Events
    }
}
