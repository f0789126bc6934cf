/*
 * Keeps a book's table of contents in that book's own database, which
 * DBHelper.BookConnection(MJBN) opens. Each method opens its own connection and disposes it when
 * the using block ends. Titles form a tree through parentid, and sortkey orders them among their
 * siblings. The increment and decrement methods shift a whole run of sibling keys at once. The
 * read methods copy the MJBN into every result, so each BookTitle carries the book it came from.
 */
using Dapper;
using LorraTec.Database.Entities;
using System.Collections.Generic;
using System.Linq;

namespace LorraTec.Database.DAO
{
	class BookTitleDAO
	{
		public void Add(BookTitle bookTitle, string MJBN)
		{
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				bookTitle.TitleID = bookConnection.Query<long>(
				   @"insert into titles (parentid, title, pageno) values(@ParentID, @Title, @PageNo); select last_insert_rowid()", bookTitle).First();
			}
		}

		public void Update(BookTitle bookTitle, string MJBN)
		{
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				bookConnection.Execute(
					@"update titles SET parentid=@ParentID, title=@Title, pageno=@PageNo, sortkey=@SortKey where titleid=@TitleID", bookTitle);
			}
		}

        public void IncrementSortKey(int sortkey, long parentid, string MJBN)
        {
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				// Every sibling under the same parent with a key at or above sortkey moves up by
				// one. For example, keys 0,1,2 with sortkey 1 become 0,2,3, which leaves key 1
				// free.
				bookConnection.Execute(
					@"update titles SET sortkey = sortkey + 1 where sortkey>=@Key and parentid=@ParentID", new { ParentID = parentid, Key = sortkey });
			}
        }

        public void DecrementSortKey(int sortkey, long parentid, string MJBN)
        {
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				// This is the reverse shift on the same range. For example, keys 0,2,3 with
				// sortkey 2 become 0,1,2.
				bookConnection.Execute(
					@"update titles SET sortkey = sortkey - 1  where sortkey>=@Key and parentid=@ParentID", new { ParentID = parentid, Key = sortkey });
			}
        }

		public void Delete(long id, string MJBN)
		{
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				bookConnection.Execute(
					@"delete from titles where titleid=@id", new { id });
			}
		}

		public BookTitle Read(long id, string MJBN)
		{
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				// @MJBN as MJBN returns the parameter as a column, which fills the entity's MJBN.
				// The result is null when no title has that id.
				return bookConnection.Query<BookTitle>(
				@"select titleid, parentid, title, pageno, sortkey, @MJBN as MJBN from titles where titleid=@id order by sortkey", new { id, MJBN }).FirstOrDefault();
			}
		}

		public IList<BookTitle> ReadAll(string MJBN)
		{
			using (var bookConnection = DBHelper.BookConnection(MJBN)) 
			{
				bookConnection.Open();
				return bookConnection.Query<BookTitle>(
				   @"select titleid, parentid, title, pageno, sortkey, @MJBN as MJBN from titles order by sortkey", new { MJBN }).ToList();
			}
		}
	}
}
