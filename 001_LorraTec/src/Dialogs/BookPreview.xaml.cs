/*
 * Shows a preview of one book read through BookDAO by its MJBN and bound through DataContext to
 * the Book property. Pressing Escape or Return, or any mouse press on the window, closes it.
 */
using System.Windows;
using System.Windows.Input;
using LorraTec.Database.DAO;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for BookPreview.xaml
    /// </summary>
    public partial class BookPreview : Window
    {
        public BookPreview(string MJBN)
        {
            InitializeComponent();
            Book = new BookDAO().Read(MJBN);
            DataContext = this;
            LorraTec.Utilities.MaktabaUtil.InitLanguage(Resources);

        }

        public LorraTec.Database.Entities.Book Book { get; set; }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return)
                Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
