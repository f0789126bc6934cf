/*
 * Gathers a target folder and export flags for exporting books. The folder is chosen through a
 * folder browser and stored in TargetPath, which raises change notifications. The four flags are
 * plain auto-properties that raise none. Save ends the dialog with a true result only when the
 * path contains something other than whitespace.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using LorraTec.Utilities;

namespace LorraTec.Dialogs
{
    public partial class ExportBooksDialog : Window, INotifyPropertyChanged
    {
        public ExportBooksDialog()
        {
            InitializeComponent();
            // The window serves as its own binding source for TargetPath and the flags.
            this.DataContext = this;
            MaktabaUtil.InitLanguage(this.Resources);
        }

        #region Events

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Trimming means a path of only spaces is treated the same as an empty one.
            if (TargetPath.Trim().Length <= 0)
            {
                MessageBox.Show(MaktabaUtil.GetString("selectFilesLoc"), MaktabaUtil.GetString("information"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            // A cancelled folder browser leaves the current TargetPath unchanged.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.TargetPath = dlg.SelectedPath;
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Starts as an empty string rather than null, so the Trim call in Save_Click works before
        /// any folder is chosen.
        /// </summary>
        private string targetPath = "";
        public string TargetPath
        {
            get { return targetPath; }
            set { targetPath = value; OnPropertyChanged("TargetPath"); }
        }

        public bool ExportPDF
        {
            get;
            set;
        }

        public bool ExportMJB
        {
            get;
            set;
        }

        public bool Overwrite
        {
            get;
            set;
        }

        public bool ExportNotes
        {
            get;
            set;
        }

        #endregion

        #region INotifyPropertyChanged

        public void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
