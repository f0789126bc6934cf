/*
 * Collects the options for exporting a range of book pages. The page range and a whole-book flag
 * are notifying properties, and the window is its own data context. File path, format and note
 * options are read straight from the named controls each time they are asked for. Browse and the
 * format radio buttons keep the path's extension matched to the chosen format: .zip for PDF and
 * .doc otherwise. OK closes the dialog with a true result only once a path has been entered.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using LorraTec.Utilities;
using Microsoft.Win32;

namespace LorraTec.Dialogs
{
    public partial class ExportBookPages : Window, INotifyPropertyChanged
    {
        public ExportBookPages(int minPage, int maxPage, int selectedPage)
        {
            // InitializeComponent must run first so that the named controls and the resource
            // dictionary exist before they are used.
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);
            this.MinPage = minPage;
            this.MaxPage = maxPage;
            // Start and end both begin at the selected page, so a selected page of 5 gives the
            // range 5 to 5, a single page. Nothing here clamps the values to MinPage or MaxPage.
            this.StartPage = selectedPage;
            this.EndPage = selectedPage;
            // The data context is set last, so bindings read the values already assigned above.
            this.DataContext = this;
        }

        int startPage;
        public int StartPage
        {
            get { return startPage; }
            set { startPage = value; OnPropertyChanged("StartPage"); }
        }

        int endPage;
        public int EndPage
        {
            get { return endPage; }
            set { endPage = value; OnPropertyChanged("EndPage"); }
        }

        int maxPage;
        public int MaxPage
        {
            get { return maxPage; }
            set { maxPage = value; OnPropertyChanged("MaxPage"); }
        }

        int minPage;
        public int MinPage
        {
            get { return minPage; }
            set { minPage = value; OnPropertyChanged("MinPage"); }
        }

        bool exportCompleteBook;
        public bool ExportCompleteBook
        {
            get { return exportCompleteBook; }
            // Raises a second notification because InvertExportComplete has no field of its own
            // and only updates when told to.
            set { exportCompleteBook = value; OnPropertyChanged("ExportCompleteBook"); OnPropertyChanged("InvertExportComplete"); }
        }

        public bool InvertExportComplete
        {
            get { return !this.ExportCompleteBook; }
        }

        /// <summary>
        /// Copies nothing: when no handler is attached the event is null and the call does nothing.
        /// </summary>
        public void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the text box directly and raises no change notification, so callers should read it
        /// after the dialog closes.
        /// </summary>
        public string FilePath
        {
            get
            {
                return this.txtFilePath.Text;
            }
        }

        public bool RTFExport
        {
            get
            {
                // IsChecked is nullable, so .Value needs the button to hold true or false rather
                // than null.
                return this.rdoDOC.IsChecked.Value;
            }
        }

        public bool ExportNotes
        {
            get
            {
                return this.chkExportNotes.IsChecked.Value;
            }
        }

        public bool StartNewPage
        {
            get
            {
                return this.chkStartNewPage.IsChecked.Value;
            }
        }

        public bool PDFExport
        {
            get
            {
                return this.rdoPDF.IsChecked.Value;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // An empty path shows an error and leaves DialogResult unset, so the dialog stays
            // open.
            if(string.IsNullOrEmpty(this.txtFilePath.Text))
            {
                MessageBox.Show(MaktabaUtil.GetString("exportPagesPath"), MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                e.Handled = false;
            }
            else
                this.DialogResult = true;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // The filter follows the current format choice, so PDF export saves as a .zip and any
            // other choice saves as a .doc.
            if (this.PDFExport)
                dlg.Filter = "Zip file (*.zip)|*.zip";
            else
                dlg.Filter = "Document file (*.doc)|*.doc";
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                this.txtFilePath.Text = dlg.FileName;
            }
        }

        private void rdo_Click(object sender, RoutedEventArgs e)
        {
            // When the format changes, an existing path keeps its name and only its extension is
            // switched. For example, with PDF chosen, "out\book.doc" becomes "out\book.zip". An
            // empty path is left as it is.
            if (!string.IsNullOrEmpty(this.txtFilePath.Text))
            {
                if (this.PDFExport)
                    this.txtFilePath.Text = System.IO.Path.ChangeExtension(this.txtFilePath.Text, ".zip");
                else
                    this.txtFilePath.Text = System.IO.Path.ChangeExtension(this.txtFilePath.Text, ".doc");
            }
        }

    }
}
