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
using LorraTec.Properties;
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
        /// <summary>
        /// True while a right click selects a tree node.
        /// </summary>
        bool rightClickSelecting;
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
        /// Fills the library tree with the authors, or with the children of the root category.
        /// </summary>
        private void LoadLibrary()
        {
            if (ApplicationProperties.OrganizeByAuthors)
                tvLibrary.ItemsSource = new AuthorDAO().ReadAll();
            else
                tvLibrary.ItemsSource = new CategoryDAO().Read(1).Items;
        }

        /// <summary>
        /// Reads a category's children again, or the whole tree when it shows authors.
        /// </summary>
        private void RefreshCategory(long categoryID)
        {
            if (ApplicationProperties.OrganizeByAuthors)
            {
                LoadLibrary();
                return;
            }
            Category category = new CategoryDAO().Read(categoryID);
            if (category != null)
                category.Refresh();
        }

        /// <summary>
        /// Reads every category's children again. The categories are cached instances, so the tree
        /// shows the change.
        /// </summary>
        public void RefreshLibrary()
        {
            if (ApplicationProperties.OrganizeByAuthors)
            {
                LoadLibrary();
                return;
            }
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
        /// Reads the open book's titles from the book again after a change.
        /// </summary>
        private void ReloadTitles()
        {
            string MJBN = titlesRoot.MJBN;
            BookTitleCache.Remove(MJBN);
            titlesRoot = new BookTitle { MJBN = MJBN, TitleID = 0 };
            tvTitles.ItemsSource = titlesRoot.Items;
            if (ActiveViewer != null)
                SelectTitle(MJBN, ActiveViewer.CurrentPage);
        }

        /// <summary>
        /// The category a library action works in: the selected category, the category of the
        /// selected book, or the root category.
        /// </summary>
        private Category SelectedCategory
        {
            get
            {
                LibraryItem item = tvLibrary.SelectedItem as LibraryItem;
                if (item is Category)
                    return (Category)item;
                return new CategoryDAO().Read(item is Book ? item.CategoryID : 1);
            }
        }

        private bool Confirm(string messageKey, string name)
        {
            return MessageBox.Show(string.Format(MaktabaUtil.GetString(messageKey), name), MaktabaUtil.GetString("lorraTec"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Asks for a name with InputDialog; null when cancelled or left empty.
        /// </summary>
        private string AskName(string titleKey, string defaultText)
        {
            InputDialog dialog = new InputDialog(MaktabaUtil.GetString(titleKey), MaktabaUtil.GetString("name"), defaultText);
            dialog.Owner = this;
            if (dialog.ShowDialog() != true || string.IsNullOrWhiteSpace(dialog.InputText))
                return null;
            return dialog.InputText.Trim();
        }

        /// <summary>
        /// Makes a category of the same name under the parent, with the category's books and
        /// subcategories copied into it.
        /// </summary>
        private void CopyCategory(Category category, long parentID)
        {
            Category copy = new Category();
            copy.Name = category.Name;
            copy.ParentID = parentID;
            copy.Save();
            foreach (Book book in category.Books)
            {
                new BookDAO().AddToCategory(book, copy.CategoryID);
            }
            foreach (Category child in category.ChildCategories)
            {
                CopyCategory(child, copy.CategoryID);
            }
        }

        /// <summary>
        /// Copies the book's file with its notes, and its PDF, into the folder; a file already
        /// there is replaced only when overwrite.
        /// </summary>
        private void ExportBook(Book book, ExportBooksDialog dialog)
        {
            if (dialog.ExportMJB)
            {
                string target = Path.Combine(dialog.TargetPath, book.MJBN + ".mjb");
                if (dialog.Overwrite || !File.Exists(target))
                {
                    if (dialog.ExportNotes)
                    {
                        BookDAO bookDAO = new BookDAO();
                        foreach (Note note in new NoteDAO().ReadAll(book.MJBN))
                        {
                            bookDAO.UpdateNote(book, note.PageNo, note.Notes);
                        }
                    }
                    File.Copy(ApplicationProperties.Instance.BooksFolder + book.MJBN + ".mjb", target, true);
                }
            }
            string pdf = ApplicationProperties.Instance.PDFFolder + book.PDF;
            if (dialog.ExportPDF && !string.IsNullOrEmpty(book.PDF) && File.Exists(pdf))
            {
                string target = Path.Combine(dialog.TargetPath, book.PDF);
                if (dialog.Overwrite || !File.Exists(target))
                    File.Copy(pdf, target, true);
            }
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
        /// tree shows that book. On a page without a title no title stays selected, so a click on
        /// the last one goes back to its page.
        /// </summary>
        public void SelectTitle(string MJBN, int page)
        {
            if (titlesRoot == null || titlesRoot.MJBN != MJBN)
                return;

            BookTitle title = titlesRoot.FindTitle(page);
            if (title == null)
            {
                BookTitle selected = tvTitles.SelectedItem as BookTitle;
                if (selected != null)
                    selected.IsSelected = false;
                return;
            }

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

            if (Settings.Default.CheckForProgramUpdates)
            {
                AutoUpdateDialog.ShowIfUpdateAvailable(Settings.Default, MaktabaUtil.GetMediaFireLink("MJSU.xml", "LiveUpdates", ""));
                Settings.Default.Save();
            }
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
            bool updateAvailable = AutoUpdateDialog.ShowIfUpdateAvailable(Settings.Default, MaktabaUtil.GetMediaFireLink("MJSU.xml", "LiveUpdates", ""));
            Settings.Default.Save();

            if (!updateAvailable)
                MessageBox.Show(MaktabaUtil.GetString("updatedMsg"), "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// After OK the folders are created and a new language is applied to this window; the
        /// windows already open keep theirs until the next start.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            string language = ApplicationProperties.Instance.Language;
            SettingDialog dialog = new SettingDialog();
            dialog.Owner = this;
            bool? result = dialog.ShowDialog();

            if (dialog.RecentCleared)
                RefreshRecentBooks();
            if (result != true)
                return;

            App.CreateFolders();
            if (language != ApplicationProperties.Instance.Language)
            {
                MaktabaUtil.InitLanguage(this.Resources);
                MessageBox.Show(MaktabaUtil.GetString("languageNextStart"), MaktabaUtil.GetString("information"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            // Tagged passages take their fonts and colours when a page is formatted.
            ReloadBookViewers();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog dialog = new AboutDialog();
            dialog.Owner = this;
            dialog.ShowDialog();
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
            if (title != null && !rightClickSelecting && ActiveViewer != null && ActiveViewer.CurrentPage != title.PageNo)
                ActiveViewer.CurrentPage = title.PageNo;
        }

        /// <summary>
        /// Shows or hides the ihrab and loads the open pages again.
        /// </summary>
        private void ShowIhrab_Click(object sender, RoutedEventArgs e)
        {
            ApplicationProperties.ShowIhrab = mnuShowIhrab.IsChecked;
            ReloadBookViewers();
        }

        /// <summary>
        /// Formats the pages of the open Unicode viewers again.
        /// </summary>
        private void ReloadBookViewers()
        {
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

        #region Library
        /// <summary>
        /// A right click selects the node under the mouse, so its context menu acts on it. That
        /// selection does not move the viewer to a title's page.
        /// </summary>
        private void Tree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = MyVisualTreeHelper.FindParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                rightClickSelecting = true;
                item.IsSelected = true;
                rightClickSelecting = false;
                item.Focus();
            }
        }

        private void OrganizeByAuthors_Click(object sender, RoutedEventArgs e)
        {
            ApplicationProperties.OrganizeByAuthors = (sender as MenuItem).IsChecked;
            LoadLibrary();
        }

        private void FindBook_Click(object sender, RoutedEventArgs e)
        {
            FindBookDialog dialog = new FindBookDialog();
            dialog.Owner = this;
            if (dialog.ShowDialog() == true && dialog.SelectedBook != null)
                OpenBook(dialog.SelectedBook, 1, null);
        }

        private void OpenBook_Click(object sender, RoutedEventArgs e)
        {
            tvLibrary_MouseDoubleClick(sender, null);
        }

        private void PreviewBook_Click(object sender, RoutedEventArgs e)
        {
            Book book = tvLibrary.SelectedItem as Book;
            if (book == null)
                return;
            BookPreview preview = new BookPreview(book.MJBN);
            preview.Owner = this;
            preview.ShowDialog();
        }

        private void EditBookInfo_Click(object sender, RoutedEventArgs e)
        {
            Book book = tvLibrary.SelectedItem as Book;
            if (book == null)
                return;
            EditBookInfoDialog dialog = new EditBookInfoDialog(book, new BookDAO());
            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
                RefreshCategory(book.CategoryID);
        }

        private void NewCategory_Click(object sender, RoutedEventArgs e)
        {
            Category parent = SelectedCategory;
            string name = AskName("newCategory", "");
            if (name == null)
                return;
            Category category = new Category();
            category.Name = name;
            category.ParentID = parent.CategoryID;
            category.Save();
            RefreshCategory(parent.CategoryID);
        }

        private void RenameCategory_Click(object sender, RoutedEventArgs e)
        {
            Category category = tvLibrary.SelectedItem as Category;
            if (category == null)
                return;
            string name = AskName("renameCategory", category.Name);
            if (name == null)
                return;
            category.Name = name;
            category.Save();
            RefreshCategory(category.ParentID);
        }

        private void DeleteCategory_Click(object sender, RoutedEventArgs e)
        {
            Category category = tvLibrary.SelectedItem as Category;
            if (category == null || !Confirm("deleteCategoryMsg", category.Name))
                return;
            // Its books may be listed in other categories too.
            new CategoryDAO().Delete(category.CategoryID);
            RefreshLibrary();
            RefreshRecentBooks();
        }

        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            MyClipboard.Data = tvLibrary.SelectedItem as LibraryItem;
            MyClipboard.Action = ClipboardAction.Cut;
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            MyClipboard.Data = tvLibrary.SelectedItem as LibraryItem;
            MyClipboard.Action = ClipboardAction.Copy;
        }

        /// <summary>
        /// Puts the cut or copied book or category into the selected category: cut moves it, copy
        /// lists a book there too and copies a category with its books.
        /// </summary>
        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            Category target = SelectedCategory;
            Book book = MyClipboard.Data as Book;
            Category category = MyClipboard.Data as Category;
            if (book != null)
            {
                long oldCategoryID = book.CategoryID;
                if (MyClipboard.Action == ClipboardAction.Cut)
                {
                    book.CategoryID = target.CategoryID;
                    book.Save();
                    RefreshCategory(oldCategoryID);
                }
                else
                {
                    new BookDAO().AddToCategory(book, target.CategoryID);
                }
            }
            else if (category != null)
            {
                // A category cannot go into itself or below itself.
                for (Category c = target; c != null; c = new CategoryDAO().Read(c.ParentID))
                {
                    if (c.CategoryID == category.CategoryID)
                        return;
                }
                long oldParentID = category.ParentID;
                if (MyClipboard.Action == ClipboardAction.Cut)
                {
                    category.ParentID = target.CategoryID;
                    category.Save();
                    RefreshCategory(oldParentID);
                }
                else
                {
                    CopyCategory(category, target.CategoryID);
                }
            }
            else
            {
                return;
            }
            if (MyClipboard.Action == ClipboardAction.Cut)
                MyClipboard.Data = null;
            RefreshCategory(target.CategoryID);
        }

        private void DeleteBook_Click(object sender, RoutedEventArgs e)
        {
            Book book = tvLibrary.SelectedItem as Book;
            if (book == null || !Confirm("deleteBookMsg", book.Name))
                return;
            // Every category the book is listed in loses it.
            new BookDAO().Delete(book);
            RefreshLibrary();
            RefreshRecentBooks();
        }

        private void DeleteBookWithPDF_Click(object sender, RoutedEventArgs e)
        {
            Book book = tvLibrary.SelectedItem as Book;
            if (book == null || !Confirm("deleteBookWithPDFMsg", book.Name))
                return;
            new BookDAO().DeleteWithPDF(book);
            RefreshLibrary();
            RefreshRecentBooks();
        }

        /// <summary>
        /// Imports every book file of a folder, and of its subfolders when asked; a file that fails
        /// is reported with its error and the rest go on.
        /// </summary>
        private void ImportBooks_Click(object sender, RoutedEventArgs e)
        {
            ImportBooksDialog dialog = new ImportBooksDialog();
            dialog.Owner = this;
            if (dialog.ShowDialog() != true)
                return;

            string[] files = Directory.GetFiles(dialog.FolderPath, "*.mjb", dialog.SubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            List<string> errors = new List<string>();
            ProgressDialog.Execute(this, MaktabaUtil.GetString("importBooks"), (bw, we) =>
            {
                BookDAO bookDAO = new BookDAO();
                for (int i = 0; i < files.Length; i++)
                {
                    if (ProgressDialog.ReportWithCancellationCheck(bw, we, i * 100 / files.Length, MaktabaUtil.GetString("importBookStatus"), i + 1, files.Length, Path.GetFileName(files[i])))
                        return;
                    try
                    {
                        bookDAO.ImportBook(files[i]);
                    }
                    catch (Exception ex)
                    {
                        errors.Add(Path.GetFileName(files[i]) + ": " + ex.Message);
                    }
                }
            }, new ProgressDialogSettings(true, true, false));

            RefreshLibrary();
            if (errors.Count > 0)
                MessageBox.Show(string.Join(Environment.NewLine, errors), MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ImportBook_Click(object sender, RoutedEventArgs e)
        {
            FileSelectionDialog dialog = new FileSelectionDialog(MaktabaUtil.GetString("selectBookFile"), "MJB (*.mjb)|*.mjb");
            dialog.Owner = this;
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                new BookDAO().ImportBook(dialog.SelectedFile);
                RefreshLibrary();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Path.GetFileName(dialog.SelectedFile) + ": " + ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Exports the selected book, or every book of the selected category.
        /// </summary>
        private void ExportBooks_Click(object sender, RoutedEventArgs e)
        {
            Book selectedBook = tvLibrary.SelectedItem as Book;
            Author selectedAuthor = tvLibrary.SelectedItem as Author;
            IList<Book> books = selectedBook != null ? new List<Book> { selectedBook }
                : selectedAuthor != null ? new AuthorDAO().GetBooksForAuthor(selectedAuthor.AuthorID) : SelectedCategory.Books;

            ExportBooksDialog dialog = new ExportBooksDialog();
            dialog.Owner = this;
            if (dialog.ShowDialog() != true)
                return;
            try
            {
                Directory.CreateDirectory(dialog.TargetPath);
                foreach (Book book in books)
                {
                    ExportBook(book, dialog);
                }
                MessageBox.Show(string.Format(MaktabaUtil.GetString("exportDone"), dialog.TargetPath), MaktabaUtil.GetString("information"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Library

        #region Titles
        /// <summary>
        /// Adds a title for the current page under the selected title, among its children in page
        /// order.
        /// </summary>
        private void AddTitle_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveViewer == null)
                return;
            BookTitle parent = (tvTitles.SelectedItem as BookTitle) ?? titlesRoot;
            string name = AskName("addTitle", "");
            if (name == null)
                return;

            string MJBN = ActiveViewer.Book.MJBN;
            BookTitle next = parent.Items.Where(t => t.PageNo > ActiveViewer.CurrentPage).FirstOrDefault();
            BookTitle title = new BookTitle();
            title.MJBN = MJBN;
            title.ParentID = parent.TitleID;
            title.Title = name;
            title.PageNo = ActiveViewer.CurrentPage;
            title.SortKey = next != null ? next.SortKey : (parent.Items.Count == 0 ? 0 : parent.Items.Max(t => t.SortKey) + 1);

            BookTitleDAO bookTitleDAO = new BookTitleDAO();
            bookTitleDAO.IncrementSortKey(title.SortKey, title.ParentID, MJBN);
            bookTitleDAO.Add(title, MJBN);
            bookTitleDAO.Update(title, MJBN);
            ReloadTitles();
        }

        private void RenameTitle_Click(object sender, RoutedEventArgs e)
        {
            BookTitle title = tvTitles.SelectedItem as BookTitle;
            if (title == null)
                return;
            string name = AskName("renameTitle", title.Title);
            if (name == null)
                return;
            title.Title = name;
            new BookTitleDAO().Update(title, title.MJBN);
            ReloadTitles();
        }

        private void DeleteTitle_Click(object sender, RoutedEventArgs e)
        {
            BookTitle title = tvTitles.SelectedItem as BookTitle;
            if (title == null || !Confirm("deleteTitleMsg", title.Title))
                return;
            BookTitleDAO bookTitleDAO = new BookTitleDAO();
            bookTitleDAO.Delete(title.TitleID, title.MJBN);
            bookTitleDAO.DecrementSortKey(title.SortKey, title.ParentID, title.MJBN);
            ReloadTitles();
        }

        private void ExpandAll_Click(object sender, RoutedEventArgs e)
        {
            if (titlesRoot != null)
                titlesRoot.ExpandAll();
        }

        private void CollapseAll_Click(object sender, RoutedEventArgs e)
        {
            if (titlesRoot != null)
                titlesRoot.CollapseAll();
        }
        #endregion Titles

        /// <summary>
        /// Exports pages of the open book: their text into a document, or their PDF pages into a
        /// zip.
        /// </summary>
        private void ExportPages_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MJDocumentViewer viewer = ActiveViewer;
            ExportBookPages dialog = new ExportBookPages(1, viewer.PageCount, viewer.CurrentPage);
            dialog.Owner = this;
            if (dialog.ShowDialog() != true)
                return;

            var ranges = new[] { (viewer.Book, dialog.ExportCompleteBook ? 1 : dialog.StartPage, dialog.ExportCompleteBook ? viewer.PageCount : dialog.EndPage) };
            try
            {
                if (dialog.RTFExport)
                    PageExporter.ExportRTF(dialog.FilePath, ranges, dialog.ExportNotes, dialog.StartNewPage);
                else
                    PageExporter.ExportPDFPages(dialog.FilePath, ranges);
                MessageBox.Show(string.Format(MaktabaUtil.GetString("exportDone"), dialog.FilePath), MaktabaUtil.GetString("information"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
