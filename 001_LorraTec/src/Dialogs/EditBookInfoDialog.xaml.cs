/*
 * Edits a book's name, author, description, PDF path and language. On load, the form is filled
 * from the given Book and from the authors read through AuthorDAO. Save copies the fields back and
 * stores them through the supplied BookDAO, setting DialogResult to true. A new author is inserted
 * straight into the authors table and selected at once.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Dapper;
using LorraTec.Database;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;

namespace LorraTec.Dialogs
{
	/// <summary>
	/// Interaction logic for EditBookInfoDialog.xaml
	/// </summary>
	public partial class EditBookInfoDialog : Window 
	{
        private Book book;

        private BookDAO booksDAO;

        private ObservableCollection<Author> authors;

		public EditBookInfoDialog(Book book, BookDAO bookDAO)
		{
            this.book = book;
            booksDAO = bookDAO;
            authors = new ObservableCollection<Author>();

			this.InitializeComponent();
		}

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            book.Name = txtBookName.Text;
            // With no author selected the book keeps its own.
            Author author = cboAuthors.SelectedItem as Author;
            if (author != null)
            {
                book.AuthorID = author.AuthorID;
                book.Author = author.Name;
            }
            book.Info = txtDescription.Text;
            book.PDF = txtPDFFile.Text;
            // Index 0 maps to "ur" and 1 to "ar"; any other index, including -1 when nothing is
            // selected, maps to "en".
            book.Language = cboLanguages.SelectedIndex == 0 ? "ur" : cboLanguages.SelectedIndex == 1 ? "ar" : "en";
            booksDAO.UpdateInfo(book);
            DialogResult = true;
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, and the book is
            // left unsaved.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var a in new AuthorDAO().ReadAll())
            {
                authors.Add(a);
            }
            cboAuthors.ItemsSource = authors;
            txtBookName.Text = book.Name;
            // If no author has the book's AuthorID, the combo box is left with no selection.
            cboAuthors.SelectedItem = authors.Where(b => b.AuthorID == book.AuthorID).FirstOrDefault();
            txtDescription.Text = book.Info;
            txtPDFFile.Text = book.PDF;
            // A language code other than the three listed leaves the combo box selection
            // unchanged.
            switch (book.Language)
            {
                case "ur":
                cboLanguages.SelectedIndex = 0;
                break;
                case "ar":
                cboLanguages.SelectedIndex = 1;
                break;
                case "en":
                cboLanguages.SelectedIndex = 2;
                break;
            }
        }

        private void btnNewAuthor_Click(object sender, RoutedEventArgs e)
        {
            InputDialog dialog = new InputDialog("نیا مصنف", "نام", "");
            dialog.Owner = Window.GetWindow(this);
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            var author = new Author();
            if (dialog.ShowDialog() == true)
            {
                author.Name = dialog.InputText;
                // The insert and the last_insert_rowid() query run in one command, so the new
                // row's id comes straight back. Dapper binds @Name from author.Name.
                author.AuthorID = DBHelper.DBConnection.Query<long>("insert into authors (name) values(@Name); select last_insert_rowid()", author).FirstOrDefault();
                authors.Add(author);
                cboAuthors.SelectedItem = author;
            }
        }        
	}
}
