/*
 * A download-queue entry for a book, either an MJB archive or a PDF, that bound views can track
 * and that also serves as a tree node through Parent and Children. Assigning DownloadStatus does
 * more than store the value. IMPORT runs ImportBook, which installs the downloaded file and moves
 * on to FINISH; FINISH deletes the entry's row through DownloadDAO; PAUSE saves the entry. Status
 * exposes the same value as an int and only stores it. Setting the byte counts raises
 * notifications for the derived Progress and FileSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using LorraTec.Database.DAO;
using LorraTec.Enums;
using LorraTec.Utilities;

namespace LorraTec.Database.Entities
{
    public class Download : INotifyPropertyChanged
    {
        /// <summary>
        /// New entries start as checked MJB downloads in the ADD state with no children. The ADD
        /// assignment goes through the DownloadStatus setter, which for that value only raises
        /// notifications.
        /// </summary>
        public Download()
        {
            Action = 1;
            BookType = 1;
            DownloadStatus = DownloadStatus.ADD;
            Children = new List<Download>();
            IsChecked = true;
        }
        private string _error;
        BookDAO booksDAO = new BookDAO();
        DownloadDAO downloadsDAO = new DownloadDAO();

        

        public int BookType { get; set; }
        public string MJBN { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Category is a path of segments split on either listed semicolon, and the label is the
        /// last non-empty segment; for example, A;B; gives B, because the trailing empty entry is
        /// dropped.
        /// </summary>
        public string CategoryLabel
        {
            get
            {
                var segments = Category.Split(new string[] { ";", "؛" }, StringSplitOptions.RemoveEmptyEntries);
                return segments[segments.Length - 1];
            }
        }

        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public int Action { get; set; }

        /// <summary>
        /// This is a public field as well as the property's backing store, so writing it directly
        /// skips the Progress notification.
        /// </summary>
        public long currentBytes;
        /// <summary>
        /// Raises a notification for Progress, not CurrentBytes, so bound views refresh the derived
        /// percentage.
        /// </summary>
        public long CurrentBytes
        {
            get { return currentBytes; }
            set
            {
                currentBytes = value;
                OnPropertyChanged("Progress");
            }
        }

        public string FileSize
        {
            get
            {
                return FormatSizeBinary(TotalBytes, 2);
            }
        }

        public long DownloadID { get; set; }
       
        int sortKey;
        public int SortKey
        {
            get { return sortKey; }
            set
            {
                sortKey = value;
                OnPropertyChanged("SortKey");
            }
        }

        /// <summary>
        /// Divides by 1024 while the value is at least 1024, counting the steps to pick the unit,
        /// then rounds to the given decimals. For example, 1536 gives 1.5KB and 1048576 gives 1MB,
        /// with no space between the number and the unit.
        /// </summary>
        public string FormatSizeBinary(long size, int decimals = 2)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

            double s = size;
            int order = 0;
            while (s >= 1024 && order < sizes.Length)
            {
                order++; s = s / 1024;
            }

            return Math.Round(s, decimals) + sizes[order];
        }
        long totalBytes;
        /// <summary>
        /// Raises only FileSize, so Progress refreshes on the next CurrentBytes change.
        /// </summary>
        public long TotalBytes
        {
            get { return totalBytes; }
            set
            {
                totalBytes = value;
                OnPropertyChanged("FileSize");
            }
        }

        /// <summary>
        /// Percentage computed in float, with a zero TotalBytes returning 0 rather than dividing;
        /// for example, 512 of 2048 bytes gives 25.
        /// </summary>
        public float Progress
        {
            get
            {
                if (TotalBytes == 0L) return 0;
                else
                    return ((float)CurrentBytes / TotalBytes) * 100.0f;
            }
        }

        /// <summary>
        /// PDF is a file name joined to the configured PDF folder by plain concatenation.
        /// </summary>
        public bool PDFExists()
        {
            return File.Exists(ApplicationProperties.Instance.PDFFolder + PDF);
        }

        /// <summary>
        /// Called here only from the DownloadStatus setter on IMPORT, and it checks the status
        /// again. An MJB download (BookType 1) is a zip in the temp folder holding MJBN.mjb: it is
        /// unzipped there, imported through BookDAO, and both files are deleted. Any other type is
        /// a PDF already in the temp folder and is moved into the PDF folder. In both cases the
        /// status ends at FINISH, which deletes the queue row. If unzipping, importing or moving
        /// throws, the status stays IMPORT and the exception reaches whoever assigned it.
        /// </summary>
        private void ImportBook()
        {
            if (DownloadStatus == DownloadStatus.IMPORT)
            {
                if (BookType == 1)
                {
                    string zipFilePath = ApplicationProperties.Instance.TempFolder + MJBN + ".zip";
                    string mjbPath = ApplicationProperties.Instance.TempFolder + MJBN + ".mjb";
                    MaktabaUtil.Unzip(zipFilePath, ApplicationProperties.Instance.TempFolder);
                    booksDAO.ImportBook(mjbPath);
                    File.Delete(zipFilePath);
                    File.Delete(mjbPath);
                    DownloadStatus = DownloadStatus.FINISH;
                }
                else
                {
                    string tempFile = ApplicationProperties.Instance.TempFolder + PDF;
                    File.Move(tempFile, ApplicationProperties.Instance.PDFFolder + PDF);
                }
                DownloadStatus = DownloadStatus.FINISH;
            }
        }

        /// <summary>
        /// Only a PDF (BookType 2) is skipped, and only when its file is already in the PDF folder;
        /// every other type always downloads.
        /// </summary>
        public bool ShouldDownload
        {
            get
            {
                if (BookType == 2)
                {//PDF
                    return !File.Exists(ApplicationProperties.Instance.PDFFolder + PDF);
                }
                return true;
            }
        }

        /// <summary>
        /// True for every status except PAUSE, FINISH and IMPORT, for example ADD and DOWNLOAD.
        /// </summary>
        public bool CanPause
        {
            get { return (DownloadStatus != DownloadStatus.PAUSE && DownloadStatus != DownloadStatus.FINISH && DownloadStatus != DownloadStatus.IMPORT); }
        }

        /// <summary>
        /// Starting is allowed only from ADD or PAUSE.
        /// </summary>
        public bool CanStart
        {
            get { return (DownloadStatus == DownloadStatus.ADD || DownloadStatus == DownloadStatus.PAUSE); }
        }

        public DownloadStatus DownloadStatus
        {
            get { return status; }
            set
            {
                // The value is stored and both notifications are raised before the switch, so
                // ImportBook sees IMPORT when it checks the status again, and bound views show the
                // new status even if the follow-up action throws.
                status = value;
                OnPropertyChanged("Status");
                OnPropertyChanged("StatusLabel");
                // The side effects run on every assignment, including a repeat of the same value;
                // assignments made through Status only store the value.
                switch (value)
                {
                    case DownloadStatus.IMPORT:
                        ImportBook();
                        break;
                    case DownloadStatus.FINISH:                        
                        // The error is cleared first, so a finished entry shows no leftover error
                        // text.
                        Error = "";
                        downloadsDAO.Delete(this);
                        break;
                    case DownloadStatus.PAUSE:
                        downloadsDAO.Update(this);
                        break;

                }
            }
        }

        /// <summary>
        /// Integer form of DownloadStatus for the Status column. Setting it, as reading a row
        /// does, only stores the value: the DownloadStatus setter's side effects would run on a
        /// half-read row.
        /// </summary>
        public int Status
        {
            get { return (int)DownloadStatus; }
            set { status = (DownloadStatus)value; }
        }

        /// <summary>
        /// BookType 1 is labeled MJB; every other value, not only 2, is labeled PDF.
        /// </summary>
        public string BookTypeLabel
        {
            get { return BookType == 1 ? "MJB" : "PDF"; }
        }

        public string StatusLabel
        {
            get
            {
                switch (DownloadStatus)
                {
                    case DownloadStatus.ADD: return "Add";
                    case DownloadStatus.DOWNLOAD: return "Download";
                    case DownloadStatus.PAUSE:
                        return "Pause";
                    case DownloadStatus.IMPORT: return "Import";
                    case DownloadStatus.FINISH: return "Finish";
                    default: return "Unknown";
                }
            }
        }


        private DownloadStatus status;
        public string PDF { get; set; }

        /// <summary>
        /// The archive's file name, the same MJBN.zip name that ImportBook looks for in the temp
        /// folder.
        /// </summary>
        public string MJB
        {
            get { return MJBN + ".zip"; }
        }

        public string MJBURL
        {
            get
            {
                return MaktabaUtil.GetMediaFireLink(MJBN + ".zip","MJBN","");
            }
        }
        /// <summary>
        /// Three alternative locations for the same PDF name, each built from a configured base URL
        /// with the file name appended.
        /// </summary>
        public string PDFURL
        {
            get { return ApplicationProperties.Instance.PDFURL + PDF; }
        }

        public string PDFURL1
        {
            get { return ApplicationProperties.Instance.PDFURL1 + PDF; }
        }

        public string PDFURL2
        {
            get { return ApplicationProperties.Instance.PDFURL2 + PDF; }
        }

        public bool IsSelected { get; set; }
        bool isChecked;
        /// <summary>
        /// Checking or unchecking an entry cascades to every descendant through this recursive
        /// setter, and each one raises its own IsChecked notification; the parent is not updated.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
               foreach (Download d in Children)
                {
                    d.IsChecked = value;
                }                
                OnPropertyChanged("IsChecked");
            }
        }
        public bool IsExpanded { get; set; }
        public Download Parent { get; set; }

        public IList<Download> Children { get; set; }
        public string Icon
        {
            get
            {
                if (Children.Count == 0)
                {
                    return "..\\Images\\Book.png";
                }
                else
                {
                    return "..\\Images\\Folder.png";
                }
            }
        }

        /// <summary>
        /// Copies the data fields into a new entry, but not DownloadID, TotalBytes, SortKey, Error,
        /// Parent, Children, IsSelected or IsExpanded; the copy starts checked, as every new entry
        /// does. The last assignment goes through the DownloadStatus setter, so copying an IMPORT,
        /// FINISH or PAUSE status runs that status's action for the copy.
        /// </summary>
        public Download Clone()
        {
            Download download = new Download();
            download.MJBN = MJBN;
            download.Version = Version;
            download.Name = Name;
            download.Category = Category;
            download.Action = Action;
            download.PDF = PDF;
            download.Status = Status;
            download.BookType = BookType;
            download.CurrentBytes = CurrentBytes;
            download.DownloadStatus = DownloadStatus;
            return download;
        }

        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
