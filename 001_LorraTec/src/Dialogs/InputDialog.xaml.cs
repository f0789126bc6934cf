/*
 * Prompts for one line of text with a caller-supplied title, label and initial value, putting
 * focus in the box. The caller checks that ShowDialog returned true and then reads InputText.
 */
using System.Windows;
using System.Windows.Controls;
using LorraTec.Utilities;
namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog(string title = "Input Dialog", string description = "Input Text", string defaultText = "")
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);

            this.Title = title;
            lblLabel.Content = description;
            txtInput.Text = defaultText;
            txtInput.Focus();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Only OK sets DialogResult, so ShowDialog returns true just on confirmation and false
            // after Cancel.
            this.DialogResult = true;
            this.Close();
        }

        public string InputText
        {
            get
            {
                return txtInput.Text;
            }
        }
    }
}
