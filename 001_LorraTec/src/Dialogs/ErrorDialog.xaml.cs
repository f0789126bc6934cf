/*
 * Shows an exception's message, inner exception and stack trace in a text box, with a button that
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorraTec.Utilities;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for ErrorDialog.xaml
    /// </summary>
    public partial class ErrorDialog : Window
    {
        public ErrorDialog(Exception exception)
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);

            // A null inner exception concatenates as an empty string and leaves a blank line; a
            // non-null one is rendered through its ToString.
            txtError.Text = exception.Message + "\n" + exception.InnerException + "\n" + exception.StackTrace;
        }
        
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
