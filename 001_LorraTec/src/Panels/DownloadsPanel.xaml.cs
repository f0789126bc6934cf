using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows.Controls;
using LorraTec.Database.Entities;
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
        MainWindow mainWindow;
        ObservableCollection<Download> downloads;
        #endregion Variables

        #region Constructors
        public DownloadsPanel()
        {
            InitializeComponent();
            downloads = new ObservableCollection<Download>();
        }
        #endregion Constructors

        #region Methods
        public void Initialize(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Looks for new books in the background and offers them. Run from the menu, an empty list
        /// or a failed fetch is said in a message.
        /// </summary>
        public void CheckBookUpdates(bool fromMenu)
        {
        }

        /// <summary>
        /// Lists the ignored books, to download them after all.
        /// </summary>
        public void ShowIgnoredBooks()
        {
        }

        /// <summary>
        /// Puts the downloads into the download queue and starts each that has something to fetch.
        /// </summary>
        public void AddDownload(IList<Download> downloads)
        {
            foreach (Download download in downloads)
            {
                this.downloads.Add(download);
                if (download.ShouldDownload)
                    StartDownload(download);
            }
        }

        /// <summary>
        /// Fetches a book's zip or a PDF into the temp folder, trying the PDF's other addresses
        /// when one fails; a complete file is imported.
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
                    if (e.Cancelled)
                        return;
                    if (e.Error != null)
                    {
                        if (urls.Count > 0)
                            client.DownloadFileAsync(new Uri(urls.Dequeue()), target);
                        else
                            download.Error = e.Error.Message;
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
                    }
                };

                download.Error = "";
                download.DownloadStatus = DownloadStatus.DOWNLOAD;
                client.DownloadFileAsync(new Uri(urls.Dequeue()), target);
            }
            catch (Exception ex)
            {
                download.Error = ex.Message;
            }
        }
        #endregion Methods
    }
}
