/*
 * A modal WPF window that offers three choices (open the Unicode viewer, download, or close) and
 * records the choice in ViewerDialogResult for the caller to read after ShowDialog returns.
 */
using LorraTec.Utilities;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LorraTec.Dialogs
{
	/// <summary>
	/// Interaction logic for ChangeViewerMsgDialog.xaml
	/// </summary>
	public partial class ChangeViewerMsgDialog : Window, INotifyPropertyChanged
    {
        public ChangeViewerMsgDialog()
        {
            this.InitializeComponent();
            // This runs after InitializeComponent, so Resources already holds the XAML-declared
            // dictionary.
            MaktabaUtil.InitLanguage(this.Resources);
            // XAML bindings such as MakeUnicodeDefault resolve against this window's own
            // properties.
            this.DataContext = this;
        }
        private bool makeUnicodeDefault;
        public bool MakeUnicodeDefault
        {
            get { return makeUnicodeDefault; }
            set
            {
                makeUnicodeDefault = value;
                // Notification fires on every set, even when the value is unchanged.
                this.OnPropertyChanged("MakeUnicodeDefault");
            }
        }
        public ViewerDialogResult ViewerDialogResult
        {
            get;
            set;
        }
        public void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OpenUnicodeViewer_Click(object sender, RoutedEventArgs e)
        {
            ViewerDialogResult = ViewerDialogResult.OpenUnicode;
            // ShowDialog returns true for the two action choices.
            this.DialogResult = true;
            this.Close();
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            ViewerDialogResult = ViewerDialogResult.Download;
            this.DialogResult = true;
            this.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ViewerDialogResult = ViewerDialogResult.Close;
            // DialogResult is left unset here, so ShowDialog returns false while
            // ViewerDialogResult reads Close.
            this.Close();
        }
    }
}
