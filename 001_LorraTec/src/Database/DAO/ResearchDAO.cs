/*
 * Stores named researches and deletes their items in researchitems. Every write raises a change
 * notice for ResearchList on the ResearchListProvider singleton, so listeners can reload. Reads
 * return the rows as stored and do not notify.
 */
using Dapper;
using LorraTec.Database.Entities;
using LorraTec.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace LorraTec.Database.DAO
{
	public class ResearchDAO
	{
		public void Add(Research research)
		{
			research.ResearchID = DBHelper.DBConnection.Query<long>(
			   @"insert into researches (name) values(@Name); select last_insert_rowid()", research).First();

            ResearchListProvider.Instance.OnPropertyChanged("ResearchList");
		}

		public void Update(Research research)
		{
			DBHelper.DBConnection.Execute(
				@"update researches set name=@Name where researchid=@ResearchID", research);
            ResearchListProvider.Instance.OnPropertyChanged("ResearchList");
		}

		public void Delete(Research research)
		{
            // The items are deleted before their research, so no item is left pointing at a
            // removed researchid.
            DBHelper.DBConnection.Execute(
				  "delete from researchitems where researchid=@id", new { id = research.ResearchID });

            DBHelper.DBConnection.Execute(
				  "delete from researches where researchid=@id", new { id = research.ResearchID });

            ResearchListProvider.Instance.OnPropertyChanged("ResearchList");
		}

		public void Delete(Book book)
		{
            // This removes the book's items from every research but keeps the researches, even
            // ones left empty.
            DBHelper.DBConnection.Execute(
                  "delete from researchitems where MJBN=@MJBN", book);

            ResearchListProvider.Instance.OnPropertyChanged("ResearchList");
		}

		public Research Read(long id)
		{
            return DBHelper.DBConnection.Query<Research>(
				"select researchid, name from researches where researchid=@id", new { id }).FirstOrDefault();
		}

		public IList<Research> ReadAll()
		{
            // There is no order by clause, so the order of the results is not fixed.
            return DBHelper.DBConnection.Query<Research>(
				"select researchid, name from researches").ToList();
		}
	}
}
