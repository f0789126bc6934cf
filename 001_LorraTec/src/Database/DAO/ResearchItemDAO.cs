/*
 * Stores ResearchItem rows in the researchitems table through Dapper on the shared DBHelper
 * connection. Add inserts a row, reads back its generated id in the same command, and sets the
 * in-memory SortKey from that id. The insert does not write sortkey, so that value reaches the
 * table only when Update runs. ReadAll returns the items of one research, ordered by sortkey.
 */
using System.Collections.Generic;
using System.Linq;
using LorraTec.Database.Entities;
using Dapper;
using LorraTec.Utilities;
namespace LorraTec.Database.DAO
{
    public class ResearchItemDAO
    {
        public void Add(ResearchItem researchItem)
        {
            // The insert and last_insert_rowid() run as one batch on the same connection, so the
            // single value returned is the id of the row just inserted.
            researchItem.ResearchItemID = DBHelper.DBConnection.Query<long>("insert into researchitems (researchid, MJBN, title, startpage, endpage, exportpdf, exportmj) values(@ResearchID, @MJBN, @Title, @StartPage, @EndPage, @ExportPDF, @ExportMJ); select last_insert_rowid()", researchItem).First();
            // For example, a new item with id 42 gets SortKey 42; the long id is cast to int.
            researchItem.SortKey = (int)researchItem.ResearchItemID;
        }

        public void Update(ResearchItem researchItem)
        {
            DBHelper.DBConnection.Execute("update researchitems SET researchid=@ResearchID, MJBN=@MJBN, title=@Title, startpage=@StartPage, endpage=@EndPage, exportpdf=@ExportPDF, exportmj=@ExportMJ, sortkey=@SortKey where researchitemid=@ResearchItemID", researchItem);           
        }

        public ResearchItem Read(long id)
        {
            // Matching on the primary key gives at most one row, so FirstOrDefault returns null
            // when the id is absent.
            return DBHelper.DBConnection.Query<ResearchItem>("select * from researchitems where researchitemid=@id order by sortkey", new { id }).FirstOrDefault();
        }

        public void Delete(ResearchItem researchItem)
        {
            DBHelper.DBConnection.Execute("delete from researchitems where researchitemid=@id", new { id = researchItem.ResearchItemID });
        }

        /// <summary>
        /// Here id is a research id, not an item id.
        /// </summary>
        public IList<ResearchItem> ReadAll(long id)
        {
            return DBHelper.DBConnection.Query<ResearchItem>("select * from researchitems where researchid=@id order by sortkey", new { id }).ToList();
        }
    }
}
