/*
 * Builds a checkable tree of books from a flat list, placing each book under the path formed by
 * its category segments. Checked books are then queued for download, or marked as ignored, through
 * DownloadDAO and MainWindow. Without a list, the dialog shows the books ignored earlier and hides
 * the Ignore button. Only the leaf book nodes are collected in allDownloads, so the selection
 * properties never return category nodes. When the PDF option is checked, a PDF copy of each
 * queued book that has a PDF is queued as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for DownloadsDialog.xaml
    /// </summary>
    public partial class DownloadsDialog : Window
    {
        /// <summary>
        /// Bound to the tree view; it holds the single root node, under which all categories and
        /// books hang.
        /// </summary>
        private IList<Download> downloadModel;

        /// <summary>
        /// Holds the book leaves only and is replaced on every GetModel call.
        /// </summary>
        private IList<Download> allDownloads;
        private MainWindow mainWindow;
        private DownloadDAO downloadDAO;

        public DownloadsDialog(IList<Download> downloads, MainWindow mainWindow)
        {
            InitializeComponent();
            Initialize(downloads);
            this.mainWindow = mainWindow;
            LorraTec.Utilities.MaktabaUtil.InitLanguage(Resources);
        }

        public DownloadsDialog(MainWindow mainWindow)
        {
            InitializeComponent();
            Initialize();
            this.mainWindow = mainWindow;
            LorraTec.Utilities.MaktabaUtil.InitLanguage(Resources);

        }

        private void Initialize(IList<Download> downloads = null)
        {
            downloadDAO = new DownloadDAO();
            if (downloads == null)
            {
                // A null list means the dialog is showing already-ignored books, so ignoring them
                // again is not offered.
                downloads = downloadDAO.GetIgnoredBooks();
                btnIgnore.Visibility = Visibility.Collapsed;
            }
            downloadModel = GetModel(downloads);

            
            treeView.ItemsSource = downloadModel;
        }

        /// <summary>
        /// Builds the tree from the joined category and name text. For example, Category "A;B" and
        /// Name "X" split into ["A","B","X"]: A and B are category nodes, reused when a sibling
        /// with the same name exists, and X becomes a new book leaf. Either ';' or '؛' separates
        /// segments, and empty segments are dropped.
        /// </summary>
        public IList<Download> GetModel(IList<Download> downloads)
        {
            allDownloads = new List<Download>();
            IList<Download> model = new List<Download>();
            Download root = new Download() { Name = "کتب خانہ", IsExpanded = true };
            model.Add(root);
            foreach (var b in downloads)
            {
                Download current = root;

                var splits = string.Format("{0};{1}", b.Category, b.Name).Split(new string[]{";", "؛"}, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < splits.Length; i++)
                {                    
                    // Existing category nodes with the same name are reused, so books that share a
                    // category prefix merge under one branch. The book itself always gets its own node.
                    var existing = current.Children.Where(n => n.Name.Equals(splits[i])).FirstOrDefault();

                    if (existing == null || i == splits.Length - 1)
                    {
                        Download node = new Download() { Name = splits[i] };
                        current.Children.Add(node);
                        node.Parent = current;
                        if (i == splits.Length - 1)
                        {
                            // A version suffix is added unless the name already contains "(V". For
                            // example, "Book" with Version 3 becomes "Book (V3)".
                            node.Name = b.Name.Contains("(V") ? b.Name : b.Name + " (V" + b.Version + ")";
                            node.MJBN = b.MJBN;
                            node.Version = b.Version;
                            node.Category = b.Category;
                            node.Action = b.Action;
                            node.PDF = b.PDF;
                            node.Status = b.Status;
                            node.BookType = b.BookType;
                            node.CurrentBytes = b.CurrentBytes;
                            node.DownloadStatus = b.DownloadStatus;
                            allDownloads.Add(node);
                        }
                        current = node;
                    }
                    else
                    {
                        current = existing;
                    }
                }              
            }  
            return model;
        }

        private IList<Download> SelectedItems
        {
            get
            {
                return allDownloads.Where(b => b.IsChecked).ToList();
            }
        }

        private IList<Download> UnSelectedItems
        {
            get
            {
                return allDownloads.Where(b => !b.IsChecked).ToList();
            }
        }

        private IList<Download> Items
        {
            get
            {
                return allDownloads;
            }
        }

        private void DownloadSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; with nothing checked, an empty list is passed on.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void DownloadSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddDownloads(SelectedItems, new List<Download>());
            DialogResult = true;
            Close();
        }

        private void IgnoreSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void IgnoreSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddDownloads(new List<Download>(), SelectedItems);
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Marks every book leaf as ignored, whether or not it is checked.
        /// </summary>
        private void IgnoreAll()
        {
            AddDownloads(new List<Download>(), Items);
        }

        /// <summary>
        /// New downloads are stored and handed to the main window before the PDF copies, and the
        /// ignore list is written last. Either list may be empty.
        /// </summary>
        private void AddDownloads(IList<Download> add, IList<Download> ignore)
        {
            downloadDAO.Add(add);
            mainWindow.AddDownload(add);

            IList<Download> addPDF = new List<Download>();
            if (pdfBooks.IsChecked.Value)
            {
                foreach (var item in add)
                {
                    if (!string.IsNullOrEmpty(item.PDF))
                    {
                        // The clone's BookType is set to 2 while the original stays queued. For
                        // example, three checked books, two of them with a PDF path, queue five
                        // downloads.
                        Download pdf = item.Clone();
                        pdf.BookType = 2;
                        addPDF.Add(pdf);
                    }
                }
                downloadDAO.Add(addPDF);
                mainWindow.AddDownload(addPDF);
            }
            downloadDAO.IgnoreDownload(ignore);
        }
    }
}
