/*
 * Asks for a folder to import books from and whether subfolders should be included. Browsing
 * stores the chosen folder in FolderPath, which raises change notifications. Save, however, checks
 * the txtFilePath text box and returns a true dialog result only when that text names an existing
 * directory.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using LorraTec.Utilities;
using System.IO;

namespace LorraTec.Dialogs
{
    public partial class ImportBooksDialog : Window, INotifyPropertyChanged
    {
        public ImportBooksDialog()
        {
            InitializeComponent();
            this.DataContext = this;
            MaktabaUtil.InitLanguage(this.Resources);
        }

        #region Events

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Directory.Exists returns false for empty or missing paths, so both cases show the
            // message and keep the dialog open.
            if(!Directory.Exists(txtFilePath.Text))
            {
                MessageBox.Show(MaktabaUtil.GetString("importBooksError"), MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                this.DialogResult = true;
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.FolderPath = dlg.SelectedPath;
            }
        }

        #endregion
        #region Properties

        public bool SubFolders
        {
            // Reads the checkbox directly, and .Value requires its state to be true or false
            // rather than null.
            get { return chkSubFolders.IsChecked.Value; }
        }

        /// <summary>
        /// No initial value is given, so this is null until a folder is browsed or assigned.
        /// </summary>
        private string _folderPath;
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; OnPropertyChanged("FolderPath"); }
        }

        #endregion
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion
    }
}
