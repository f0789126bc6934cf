/*
 * Asks the user for a file path, typed into a text box or picked through an open-file dialog
 * limited by the caller's filter. The caller checks that ShowDialog returned true and then reads
 * SelectedFile, which is the raw text box content.
 */
using System.Windows;
using System.Windows.Controls;
using LorraTec.Utilities;
using Microsoft.Win32;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for FileSelectionDialog.xaml
    /// </summary>
    public partial class FileSelectionDialog : Window
    {
        private string fileFilter;

        public FileSelectionDialog(string message, string fileFilter)
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);

            this.fileFilter = fileFilter;
            lblLabel.Content = message;
        }

        public string SelectedFile
        {
            get
            {
                return txtFile.Text;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Only OK sets DialogResult, so the caller's ShowDialog returns true just on
            // confirmation; Cancel closes with it unset, which yields false.
            this.DialogResult = true;
            this.Close();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = fileFilter;
            // ShowDialog returns a nullable bool, and comparing with true treats null like a
            // cancel; on cancel the text box keeps whatever it held before.
            if (openFileDialog.ShowDialog() == true) {
                txtFile.Text = openFileDialog.FileName;
            }
        }
    }
}
