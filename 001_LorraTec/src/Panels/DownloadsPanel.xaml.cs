using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Dialogs;
using LorraTec.Enums;
using LorraTec.Utilities;

namespace LorraTec.Panels
{
    /// <summary>
    /// Interaction logic for DownloadsPanel.xaml: the download queue.
    /// </summary>
    public partial class DownloadsPanel : UserControl
    {
        #region Variables
        /// <summary>
        /// Name of the book list on the file host: a zip holding the SQLite file MJUpdates.db,
        /// whose Downloads table lists the books. It is also the text kept in BookUpdates.
        /// </summary>
        const string BookUpdatesFile = "MJUpdates.zip";

        MainWindow mainWindow;
        ObservableCollection<Download> downloads;
        DownloadDAO downloadDAO = new DownloadDAO();
        /// <summary>
        /// The running transfer of each download, so that it can be paused or removed.
        /// </summary>
        Dictionary<Download, WebClient> clients = new Dictionary<Download, WebClient>();
        #endregion Variables

        #region Constructors
        public DownloadsPanel()
        {
            InitializeComponent();
            downloads = new ObservableCollection<Download>();
            lvDownloads.ItemsSource = downloads;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Brings back the stored queue, ready to start.
        /// </summary>
        public void Initialize(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            foreach (Download download in downloadDAO.ReadAll())
            {
                Enqueue(download);
            }
        }

        /// <summary>
        /// Looks for new books in the background and offers them. Run from the menu, an empty list
        /// or a failed fetch is said in a message.
        /// </summary>
        public void CheckBookUpdates(bool fromMenu)
        {
            string tempFolder = ApplicationProperties.Instance.TempFolder;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // Only the network and the files here; the database is used back on the UI thread.
                string url = MaktabaUtil.GetMediaFireLink(BookUpdatesFile, "MJ", "");
                if (string.IsNullOrEmpty(url))
                    return;
                string file = tempFolder + BookUpdatesFile;
                MaktabaUtil.Download(url, file);
                if (!File.Exists(file) || new FileInfo(file).Length == 0)
                    return;
                MaktabaUtil.Unzip(file, tempFolder);
                e.Result = tempFolder + Path.GetFileNameWithoutExtension(BookUpdatesFile) + ".db";
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                try
                {
                    if (e.Error != null || e.Result == null)
                    {
                        if (fromMenu)
                            MessageBox.Show(MaktabaUtil.GetString("bookUpdatesFailed") + (e.Error != null ? "\n" + e.Error.Message : ""),
                                MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Each list fetched replaces the one before.
                    downloadDAO.DeleteTempDownloads();
                    MaktabaUtil.AddBookUpdate((string)e.Result, BookUpdatesFile);

                    IList<Download> books = downloadDAO.GetAvailableBooks();
                    if (books.Count > 0)
                        new DownloadsDialog(books, mainWindow) { Owner = mainWindow }.ShowDialog();
                    else if (fromMenu)
                        MessageBox.Show(MaktabaUtil.GetString("noNewBooks"), MaktabaUtil.GetString("information"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    if (fromMenu)
                        MessageBox.Show(ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Lists the ignored books, to download them after all.
        /// </summary>
        public void ShowIgnoredBooks()
        {
            new DownloadsDialog(mainWindow) { Owner = mainWindow }.ShowDialog();
        }

        /// <summary>
        /// Puts the downloads into the download queue and starts each that has something to fetch.
        /// </summary>
        public void AddDownload(IList<Download> downloads)
        {
            foreach (Download download in downloads)
            {
                Enqueue(download);
                if (download.ShouldDownload)
                    StartDownload(download);
                else
                    // The PDF is already in the PDF folder: done, and off the stored queue.
                    download.DownloadStatus = DownloadStatus.FINISH;
            }
        }

        /// <summary>
        /// Lists a download and follows its status, which decides the buttons.
        /// </summary>
        private void Enqueue(Download download)
        {
            downloads.Add(download);
            download.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Status")
                    UpdateButtons();
            };
        }

        /// <summary>
        /// Fetches a book's zip or a PDF into the temp folder, trying the PDF's other addresses
        /// when one fails; a complete file is imported. A failed download is paused, to be started
        /// again.
        /// </summary>
        private void StartDownload(Download download)
        {
            try
            {
                Queue<string> urls = new Queue<string>(download.BookType == 1
                    ? new[] { download.MJBURL }
                    : new[] { download.PDFURL, download.PDFURL1, download.PDFURL2 });
                string target = ApplicationProperties.Instance.TempFolder + (download.BookType == 1 ? download.MJB : download.PDF);

                WebClient client = new WebClient();
                MaktabaUtil.SetProxySettings(client);
                client.DownloadProgressChanged += (sender, e) =>
                {
                    download.TotalBytes = e.TotalBytesToReceive;
                    download.CurrentBytes = e.BytesReceived;
                };
                client.DownloadFileCompleted += (sender, e) =>
                {
                    if (e.Error != null && !e.Cancelled && urls.Count > 0)
                    {
                        client.DownloadFileAsync(new Uri(urls.Dequeue()), target);
                        return;
                    }
                    // A paused download may be running again on a new client by now.
                    WebClient current;
                    if (clients.TryGetValue(download, out current) && current == client)
                        clients.Remove(download);
                    client.Dispose();
                    if (e.Cancelled)
                        return;
                    if (e.Error != null)
                    {
                        download.Error = e.Error.Message;
                        download.DownloadStatus = DownloadStatus.PAUSE;
                        return;
                    }
                    try
                    {
                        // Importing ends with FINISH, which takes the download off the stored queue.
                        download.DownloadStatus = DownloadStatus.IMPORT;
                        mainWindow.RefreshLibrary();
                    }
                    catch (Exception ex)
                    {
                        download.Error = ex.Message;
                        download.DownloadStatus = DownloadStatus.PAUSE;
                    }
                };

                download.Error = "";
                download.DownloadStatus = DownloadStatus.DOWNLOAD;
                client.DownloadFileAsync(new Uri(urls.Dequeue()), target);
                clients[download] = client;
            }
            catch (Exception ex)
            {
                download.Error = ex.Message;
                download.DownloadStatus = DownloadStatus.PAUSE;
            }
        }

        /// <summary>
        /// Cancels the download's running transfer, if any.
        /// </summary>
        private void StopDownload(Download download)
        {
            WebClient client;
            if (clients.TryGetValue(download, out client))
            {
                clients.Remove(download);
                client.CancelAsync();
            }
        }

        private void UpdateButtons()
        {
            Download download = lvDownloads.SelectedItem as Download;
            btnStart.IsEnabled = download != null && download.CanStart;
            btnPause.IsEnabled = download != null && download.CanPause;
            btnRemove.IsEnabled = download != null;
        }
        #endregion Methods

        #region Events
        private void Downloads_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtons();
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            Download download = lvDownloads.SelectedItem as Download;
            if (download != null && download.CanStart)
                StartDownload(download);
        }

        /// <summary>
        /// Stops the transfer; PAUSE stores the download, to be started again from the beginning.
        /// </summary>
        private void Pause_Click(object sender, RoutedEventArgs e)
        {
            Download download = lvDownloads.SelectedItem as Download;
            if (download == null || !download.CanPause)
                return;
            StopDownload(download);
            download.DownloadStatus = DownloadStatus.PAUSE;
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            Download download = lvDownloads.SelectedItem as Download;
            if (download == null || MessageBox.Show(string.Format(MaktabaUtil.GetString("removeDownloadMsg"), download.Name),
                MaktabaUtil.GetString("downloads"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            StopDownload(download);
            downloadDAO.Delete(download);
            downloads.Remove(download);
        }
        #endregion Events
    }
}
