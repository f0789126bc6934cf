/*
 * Stores and looks up authors through Dapper on the shared DBHelper connection. It also passes
 * requests for an author's books to a BookDAO it creates itself. GetIDByName combines Read(string)
 * and Add, so it returns an existing author's ID or creates the author first.
 */
using Dapper;
using LorraTec.Database.Entities;
using System.Collections.Generic;
using System.Linq;

namespace LorraTec.Database.DAO
{
	public class AuthorDAO
	{
		BookDAO bookDAO;

		public AuthorDAO()
		{
			bookDAO = new BookDAO();
		}

		public void Add(Author author)
		{
            // The insert and last_insert_rowid run as one batch, so the new row's ID is written
            // back onto the passed author.
            author.AuthorID = DBHelper.DBConnection.Query<long>(
			   @"insert into authors (name) values(@Name); select last_insert_rowid()", author).First();
		}

        public Author Read(long AuthorID)
		{
			return DBHelper.DBConnection.Query<Author>(
				 "select authorid, name from authors where authorid=@AuthorID order by name", new { AuthorID }).FirstOrDefault();
		}

		public Author Read(string name)
		{
			// The name must match exactly, letter case included.
			return DBHelper.DBConnection.Query<Author>(
				 "select authorid, name from authors where name = @Name order by name", new { Name = name}).FirstOrDefault();
		}

		public IList<Author> ReadAll()
		{
			return DBHelper.DBConnection.Query<Author>(
				 "select authorid, name from authors order by name").ToList();
		}

		public IList<Book> GetBooksForAuthor(long id)
		{
			return bookDAO.GetBooksForAuthor(id);
		}

		public long GetIDByName(string name)
		{
			var author = Read(name);
			// When no row matches, a new author row is inserted and the ID returned is the fresh
			// rowid set by Add.
			if (author == null)
			{
				author = new Author();
				author.Name = name;
				Add(author);
			}
			return author.AuthorID;
		}
	}
}
