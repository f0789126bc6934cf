/*
 * Stores name/value pairs in the properties table, keyed by PropertyID. Update matches on
 * PropertyID, so a property's Name can change. There is no lookup by name here, and Read returns
 * null for an unknown ID.
 */
using Dapper;
using LorraTec.Database.Entities;
using System.Collections.Generic;
using System.Linq;
namespace LorraTec.Database.DAO
{
	public class UserPropertyDAO
	{
        public void Add(UserProperty property)
		{
            property.PropertyID = DBHelper.DBConnection.Query<long>(
			   @"insert into properties (Name, Value) values(@Name, @Value); select last_insert_rowid()", property).First();
		}

        public void Update(UserProperty property)
        {
            DBHelper.DBConnection.Execute(
                @"update properties SET Name=@Name, Value=@Value where PropertyID=@PropertyID", property);
        }

        public UserProperty Read(long id)
		{
            return DBHelper.DBConnection.Query<UserProperty>(
				 "select * from properties where PropertyID=@id", new { id }).FirstOrDefault();
		}

        public IList<UserProperty> ReadAll()
		{
            return DBHelper.DBConnection.Query<UserProperty>(@"select * from properties").ToList();
		}
	}
}
